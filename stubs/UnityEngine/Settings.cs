// Stand-in for UnityEngine.UI.Toggle's place in its ToggleGroup: an enabled toggle is a member of its group (a copy made
// by Instantiate joins the group too), a disabled or destroyed one leaves it.
namespace UnityEngine.UI
{
    public partial class Toggle
    {
        void OnEnable()
        {
            // Only registers here; Unity's Toggle also notifies its group when it is enabled while
            // on.
            if (toggleGroup != null) toggleGroup.RegisterToggle(this);
        }

        void OnDisable()
        {
            if (toggleGroup != null) toggleGroup.UnregisterToggle(this);
        }
    }
}
