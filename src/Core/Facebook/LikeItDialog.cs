using UnityEngine;

/// <summary>
/// Offer to like the studio's Facebook page (after the first battle in the army hall).
/// Yes opens the page and marks the application as liked; No (or back) only closes. The handler gets the answer.
/// </summary>
public static class LikeItDialog
{
	public static Dialog Create(DialogHandler handler) {
		MessageDialog dialog = MessageDialog.Create(
			LangLibrary.GetText("Dialogs.LikeIt.Caption"),
			LangLibrary.GetText("Dialogs.LikeIt.Text"),
			null,
			(DialogResult result) => {
				if(result == DialogResult.Yes) {
					Alpha.Player.RealPlayer.IsApplicationLiked = true;
					Application.OpenURL(uxAssembly.Instance.IxlariaFbUrl);
				}
				if(handler != null) {
					handler(result);
				}
			});
		dialog.name = "LikeItDialog";
		dialog.AddButton(LangLibrary.GetText("Dialogs.LikeIt.Yes"), DialogResult.Yes, DialogButton.Resource.None, -1, Palette.Facebook);
		dialog.AddButton(LangLibrary.GetText("Dialogs.LikeIt.No"), DialogResult.Negative);
		dialog.DefaultCloseAnswer = DialogResult.Cancel;
		return dialog;
	}
}
