namespace IXVOFEN.Data
{
    /// <summary>
    /// The app's settings: one row.
    /// </summary>
    public class TableVG
    {
        public bool appAttivata { get; set; }
        public string passwordUsoApp { get; set; }
    }
}
