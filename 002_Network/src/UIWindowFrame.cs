/*
 * Builds a dialog window whose size can follow its content. The static Create overloads choose a
 * frame style by whether a close action exists, plus background, rays and tile styles, then call
 * the instance Create. It makes a window child and a content child, lets the content callback fill
 * a padded rect and report the rect it used, and grows the node to that rect plus padding. The
 * frame is drawn on the window child, may adjust the rect again, and both children then take the
 * final rect; a close button is added only when an action is given.
 */
using System;
using UnityEngine;

public class UIWindowFrame : UINode
{
	public delegate Rect CreateContentMethod(UINode _Group, Rect _Rect);

	public static RectOffset STANDARD_PADDING
	{
		get
		{
			// A new RectOffset is returned on every access, so callers can change it without
			// affecting others.
			return new RectOffset(15, 15, 15, 15);
		}
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction)
	{
		return Create(_Group, _ID, _Rect, _CreateContent, _CloseAction, STANDARD_PADDING, false);
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, RectOffset _Padding, bool _Dark)
	{
		UIWindowFrame uIWindowFrame = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
		// No rays and no tile styles are used in this overload.
		uIWindowFrame.Create(_Rect, _CreateContent, _CloseAction, _Padding, UIUtils.GetWindowFrameStyle(!object.ReferenceEquals(_CloseAction, null)), _Dark ? UIRender.GetStyle("dialog_background_dark") : UIRender.GetStyle("dialog_background"), UIStyle.none, UIStyle.none);
		return uIWindowFrame;
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, UIStyle _Background, bool _Rays = false, bool _MiniTile = false)
	{
		UIWindowFrame uIWindowFrame = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
		// MiniTile picks between the two tile styles.
		uIWindowFrame.Create(_Rect, _CreateContent, _CloseAction, STANDARD_PADDING, UIUtils.GetWindowFrameStyle(!object.ReferenceEquals(_CloseAction, null)), _Background, _Rays ? UIRender.GetStyle("dialog_rays") : UIStyle.none, _MiniTile ? UIRender.GetStyle("button_tile") : UIRender.GetStyle("button_tile_2"));
		return uIWindowFrame;
	}

	public static UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, RectOffset _Padding, UIStyle _Background, bool _Rays, UIStyle _MiniTileStyle)
	{
		UIWindowFrame uIWindowFrame = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
		uIWindowFrame.Create(_Rect, _CreateContent, _CloseAction, _Padding, UIUtils.GetWindowFrameStyle(!object.ReferenceEquals(_CloseAction, null)), _Background, _Rays ? UIRender.GetStyle("dialog_rays") : UIStyle.none, _MiniTileStyle);
		return uIWindowFrame;
	}

	public void Create(Rect _Rect, CreateContentMethod _CreateContent, Action _CloseAction, RectOffset _Padding, UIStyle _Frame, UIStyle _Background, UIStyle _Rays, UIStyle _Tile)
	{
		base.Create(_Rect);
		UINode uINode = UINode.Create(this, "window", RectInLCS);
		UINode uINode2 = UINode.Create(this, "content", RectInLCS);
		if (_CreateContent != null)
		{
			// Content receives the rect shrunk by padding and its returned rect is grown back: a
			// 300x200 node with padding 15 gives content 270x170, and a returned 270x100 makes the
			// node 300x130.
			RectInLCS = _Padding.Add(_CreateContent(uINode2, _Padding.Remove(RectInLCS)));
		}
		// The frame helper returns the rect the window ends up with, which replaces the node's
		// rect.
		RectInLCS = UIUtils.CreateDialogFrame(uINode, "frame", RectInLCS, _Frame, _Background, _Rays, _Tile);
		uINode.RectInLCS = RectInLCS;
		uINode2.RectInLCS = RectInLCS;
		// A reference check decides whether a close button is created.
		if (!object.ReferenceEquals(_CloseAction, null))
		{
			UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, _Frame, _CloseAction);
		}
	}
}
