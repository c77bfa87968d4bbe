/*
 * Declares loading widget settings by id and saving them through one create-or-update call.
 */
namespace EvriRen.Modules.LanraVexNews.Widgets
{
    public interface IWidgetsRepository
    {
        WidgetSettings Get(int id);
        bool CreateOrUpdate(WidgetSettings widgetSettings);
    }
}
