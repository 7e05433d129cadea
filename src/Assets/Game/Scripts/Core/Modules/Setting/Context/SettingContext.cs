/*
 * Opens the settings view through the context stack.
 */
using Hawk;
public class SettingContext : BaseContext
{
    public SettingContext():base(UIType.SettingView)
    {
    }
}
