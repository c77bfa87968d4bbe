namespace EvriRen.Modules.LanraVexNews.Widgets
{
    /// <summary>
    /// How a widget limits the events it shows; stored as a tinyint.
    /// </summary>
    public enum EventsFilterType
    {
        LimitByDaysBetweenNowAndFilter,
        LimitByDaysBetweenNowAndActiveEndDate
    }
}
