public class cNewsData
{
    public string uid; // Unikalne Id newsa
    public int typ;
    /// <summary>
    /// Fields are filled as is from server data.
    /// </summary>
    public int s;
    public int d;
	public int n;
}
