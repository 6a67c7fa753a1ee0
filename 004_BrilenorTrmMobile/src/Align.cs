namespace Brilenor.Trm.Mobile
{
    /// <summary>
    /// The values of TableColumn.HAlign.
    /// </summary>
    public static class Align
    {
        public const int Left = -1;
        public const int Center = 0;
        public const int Right = 1;
    }
}
