namespace Wpf.Reading
{
    /// <summary>
    /// The actions a rasterizer's work queue hands to its thread: the Article ones for
    /// ArticleViewRasterizer, the Index ones and InsertMainImage for IndexViewRasterizer.
    /// </summary>
    public enum DoActionType
    {
        BreakArticleGeneration,
        CreateHorizontalArticles,
        CreateVerticalArticles,
        InsertImage,
        BreakIndexViewGeneration,
        CreateHorizontalIndexViews,
        CreateVerticalIndexViews,
        InsertMainImage
    }
}
