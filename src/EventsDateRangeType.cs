namespace EvriRen.Modules.LanraVexNews.Widgets
{
    /// <summary>
    /// The events a content procedure takes; sent as a tinyint.
    /// </summary>
    public enum EventsDateRangeType
    {
        All,
        Upcoming,
        Past,
        LimitByDaysBetweenEventDateAndNow,
        LimitByDaysBetweenEventDateAndEventActiveEndDate
    }
}
