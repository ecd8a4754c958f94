// Stand-in for Prime31's JsonArray: a decoded JSON array, a List<object> whose text is its JSON.
using System.Collections.Generic;

namespace Prime31
{
    public class JsonArray : List<object>
    {
        public override string ToString() { return Json.encode(this); }
    }
}
