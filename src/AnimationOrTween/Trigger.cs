namespace AnimationOrTween
{
	// The trigger types that can be used
	public enum Trigger
	{
		/// <summary>
		/// No explicit values; OnClick is 0 and therefore the default.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
