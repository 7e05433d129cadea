/*
 * A context binds the user suggestion UI type. The view shows itself on enter and hides when its
 * exit animation ends. Four toggles and a text field are exposed as public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserSuggestionContext : Hawk.BaseContext
{
	public UserSuggestionContext() : base(Hawk.UIType.UserSuggestionView)
	{
	}
}

public class UserSuggestionView :  Hawk.AnimateView
{
    public Toggle sug1;
    public Toggle sug2;
    public Toggle sug3;
    public Toggle sug4;
    public Text suggestionText;
	public UserSuggestionView()
	{
	}

	private void InitUi()
	{
	}

	public override void OnEnter(Hawk.BaseContext context)
	{
        SetActive(true);
		base.OnEnter(context);
		InitUi();

	}

	public override void OnExit(Hawk.BaseContext context)
	{
		base.OnExit(context);
	}

	protected override void OnExitAnimateEnd(Hawk.BaseContext context)
	{
		SetActive(false);
	}

    public void onSubmitClicked()
    {
        
    }

}
