namespace DranoLix
{
    /// <summary>
    /// File chooser of the home page. The page only declares a field of this type; nothing
    /// creates or calls it.
    /// </summary>
    public class MagicFileChooser
    {
    }
}
