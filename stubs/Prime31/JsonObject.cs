// Stand-in for Prime31's JsonObject: a decoded JSON object, a Dictionary<string, object> whose text is its JSON.
using System.Collections.Generic;

namespace Prime31
{
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString() { return Json.encode(this); }
    }
}
