using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	static GUIManager UI { get { return GSingletonMono<GUIManager>.Inst; } }

	// J44: a popup shown over another buries it under the top camera's parent; back (IsEmptyList)
	// closes the top one and brings the buried one back, then reports empty.
	[Fact]
	public void ScreensStackAndBackClosesTheTop()
	{
		Game.Start("SceneIntro");
		Assert.True(Game.Run(() => "SceneLogin" == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
		Transform top = GSingletonMono<SAUIManager>.Inst.tmTop;

		SAUIOption option = UI.Get<SAUIOption>();
		Assert.Same(option, UI.Get<SAUIOption>());
		option.Show(true, GUIBase.E_POPUP_TYPE.Popup);
		SAUIMessageBox box = UI.Get<SAUIMessageBox>();
		bool closed = false;
		box.SetText("title", "message", SAUIMessageBox.E_BUTTON_TYPE.OK);
		box.callbackOK = () => closed = true;
		Assert.True(box.isShow);
		Assert.Same(top, box.transform.parent);
		Assert.Same(UI.tmCache, option.transform.parent);
		Assert.True(UI.Get<SAUIScreenBlur>().isShow);

		box.OnClickOK();
		Assert.True(closed);
		Assert.True(box.isShow);

		Assert.False(UI.IsEmptyList());
		Assert.False(box.isShow);
		Assert.Null(box.callbackOK);
		Assert.True(option.isShow);
		Assert.Same(top, option.transform.parent);

		Assert.False(UI.IsEmptyList());
		Assert.False(option.isShow);
		Assert.True(UI.IsEmptyList());
	}
}
