/*
 * Drives the UI framework only through simulated mouse and key input and PlayerLoop frames, then
 * checks what buttons, draggables, sliders, tabbed windows, text fields and layout nodes did in
 * response. xUnit runs the constructor before each test and Dispose after it, so every test gets
 * its own UiScene. Input, UIKeyboard.Instance and UIRender.instance are static, though, so state
 * set on them can carry from one test to the next. The Tap helper spreads press, move and release
 * over three frames, because each frame sees only one mouse state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The UI framework core: a touch fed through Input goes UIRender -> UICamera ->
    /// group -> node tree to the control under it; and the widgets and layouts screens rest on.
    /// Each test builds a 1280x720 screen whose UI camera maps screen pixels one to one onto
    /// world units, so a node rect is also the screen rect it covers.
    /// </summary>
    public class UiTests : IDisposable
    {
        /// <summary>
        /// Holds the camera and root node that every widget in a test is parented under.
        /// </summary>
        private readonly UiScene m_Ui;

        public UiTests()
        {
            // Input is static, so a button left pressed by an earlier test would otherwise show up
            // as a held touch in the first frame of this one.
            Input.SetMouse(Vector3.zero, false);
            m_Ui = new UiScene();
            // Runs one frame with no touch, so the scene is settled before the test creates
            // widgets.
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            // Tears down the scene so its objects do not take touches in later tests.
            m_Ui.Dispose();
        }

        /// <summary>
        /// One finger: down at the point in one frame, up in the next (a tap), or moved first.
        /// </summary>
        private static void Tap(float _X, float _Y, float? _UpX = null, float? _UpY = null)
        {
            Input.SetMouse(new Vector3(_X, _Y, 0f), true);
            PlayerLoop.Frame(0.02f);
            // The middle frame keeps the finger down at the end point, so a second point becomes a
            // drag. Without one, the finger simply holds still for a frame.
            Input.SetMouse(new Vector3(_UpX ?? _X, _UpY ?? _Y, 0f), true);
            PlayerLoop.Frame(0.02f);
            Input.SetMouse(new Vector3(_UpX ?? _X, _UpY ?? _Y, 0f), false);
            PlayerLoop.Frame(0.02f);
        }

        [Fact]
        public void ViewPortAndAtlasScaleFollowTheCamera()
        {
            // At orthographic size 360 the camera shows 720 world units on 720 pixels, which is
            // the one-to-one case.
            Assert.Equal(new Rect(0f, 0f, 1280f, 720f), UICamera.viewPort);
            Assert.Equal(UIScaleFactor.is1X, UICamera.scaleFactor);

            // Zoomed in twice: half the world on the same screen, two pixels per unit.
            m_Ui.CameraObject.GetComponent<Camera>().orthographicSize = 180f;
            // 720 pixels over 2 × 180 = 360 world units gives 2 pixels per unit, and 1280 / 2 =
            // 640 units across.
            Assert.Equal(640f, UICamera.width, 3);
            Assert.Equal(2f, UICamera.pixelSize, 3);
            Assert.Equal(UIScaleFactor.is2X, UICamera.scaleFactor);
            // Puts back the size that maps pixels one to one, as the other tests expect.
            m_Ui.CameraObject.GetComponent<Camera>().orthographicSize = 360f;
        }

        [Fact]
        public void TapThroughInputRunsTheButtonUnderIt()
        {
            int clicks = 0;
            UIButton.Create(m_Ui.Root, "ok", new Rect(100f, 100f, 200f, 80f), "OK", UIStyle.none, () => clicks++);

            // (200, 140) lies inside x 100–300 and y 100–180.
            Tap(200f, 140f);

            Assert.Equal(1, clicks);
        }

        [Fact]
        public void TapMissesButtonsNotUnderItAndReleaseOutsideCancels()
        {
            int clicks = 0;
            UIButton.Create(m_Ui.Root, "ok", new Rect(100f, 100f, 200f, 80f), "OK", UIStyle.none, () => clicks++);

            // x = 500 lies right of the button. The second tap presses on the button but releases
            // at (600, 400), which must not count as a click.
            Tap(500f, 140f);
            Tap(200f, 140f, 600f, 400f);

            Assert.Equal(0, clicks);
        }

        [Fact]
        public void OnlyTheTopmostOfOverlappingButtonsGetsTheTouch()
        {
            List<string> clicked = new List<string>();
            UIButton.Create(m_Ui.Root, "below", new Rect(100f, 100f, 200f, 80f), string.Empty, UIStyle.none, () => clicked.Add("below"));
            // The two buttons overlap on x 150–300. The tap at 200 hits both, and only the one
            // created later must react. The tap at 120 hits only the lower one.
            UIButton.Create(m_Ui.Root, "above", new Rect(150f, 100f, 200f, 80f), string.Empty, UIStyle.none, () => clicked.Add("above"));

            Tap(200f, 140f);
            Tap(120f, 140f);

            Assert.Equal(new[] { "above", "below" }, clicked);
        }

        [Fact]
        public void DisabledButtonDoesNotRunAndKeyCodePressesIt()
        {
            int clicks = 0;
            // This overload also binds KeyCode.Escape, so the action can be run without a touch.
            UIButton button = UIButton.Create(m_Ui.Root, "ok", new Rect(100f, 100f, 200f, 80f), true, false, false, "OK", UIStyle.none, () => clicks++,
                KeyCode.Escape, null, null);
            // While the button is disabled, a tap inside its rect must not run the action.
            button.SetState(false);
            Tap(200f, 140f);
            Assert.Equal(0, clicks);

            button.SetState(true);
            // Once the button is enabled again, one Escape press runs the action once.
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.Frame(0.02f);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void DialogCloseButtonSitsOnTheFrameCornerAndCloses()
        {
            int closed = 0;
            UIStyle frame = new UIStyle { Padding = new RectOffset(10, 10, 10, 10) };
            UIButton close = UIUtils.CreateDialogFrameButtonClose(m_Ui.Root, new Rect(100f, 100f, 400f, 300f), frame, () => closed++);

            // The frame's inner corner is (490, 390); the button reaches 20 past it.
            float size = AppConfig.IS_HD ? 20f : 42f;
            // Padding 10 puts the inner corner at (500 − 10, 400 − 10). The button ends 20 past
            // it, at (510, 410), and starts size before (470, 370). So it is 60 square when IS_HD
            // is true and 82 square otherwise. The tap at (505, 405) falls inside both.
            Assert.Equal(Rect.MinMaxRect(470f - size, 370f - size, 510f, 410f), close.Rect);
            Tap(505f, 405f);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void HeldTouchRunsDeferredInsteadOfAction()
        {
            int clicks = 0, deferred = 0;
            UIButton button = UIButton.Create(m_Ui.Root, "ok", new Rect(100f, 100f, 200f, 80f), "OK", UIStyle.none, () => clicks++);
            button.Deferred = () => deferred++;

            Input.SetMouse(new Vector3(200f, 140f, 0f), true);
            // Holds the touch still for 40 frames of 0.02 s, which is 0.8 s, before releasing it.
            for (int i = 0; i < 40; ++i)
                PlayerLoop.Frame(0.02f);
            Input.SetMouse(new Vector3(200f, 140f, 0f), false);
            PlayerLoop.Frame(0.02f);

            Assert.Equal(1, deferred);
            Assert.Equal(0, clicks);
        }

        [Fact]
        public void DragInsideDraggableScrollsInsteadOfClickingAndStaysInside()
        {
            int clicks = 0;
            // The test expects only Offset.y to change while Offset.x stays 0.
            UIDraggable list = UIDraggable.Create(m_Ui.Root, "list", new Rect(0f, 0f, 400f, 300f), new Vector2(0f, 1f), false);
            // The content is 900 high inside a 300-high view, so it can scroll up by as much as
            // 600.
            list.Movable.RectInLCS = new Rect(0f, 0f, 400f, 900f);
            // The row covers y 100–180, directly under the press at y 140.
            UIButton.Create(list.Movable, "row", new Rect(0f, 100f, 400f, 80f), true, true, false, "row", UIStyle.none, () => clicks++);

            // Moving the finger from 140 to 60 drags the content by −80 and ends without a click
            // on the row.
            Tap(200f, 140f, 200f, 60f);

            Assert.Equal(0, clicks);
            Assert.Equal(-80f, list.Movable.Offset.y, 1);
            Assert.Equal(0f, list.Movable.Offset.x, 3);

            // Dragged past its top edge, the content springs back inside the view.
            Tap(200f, 140f, 200f, 240f);
            // Dragging down 100 from −80 would leave Offset.y at about +20, past the top. The 100
            // frames give it two seconds to return to 0 or below.
            for (int i = 0; i < 100; ++i)
                PlayerLoop.Frame(0.02f);
            Assert.True(list.Movable.Offset.y <= 0.5f);
        }

        [Fact]
        public void SliderTakesItsValueFromTheTouchAlongTheTrack()
        {
            double reported = -1;
            UISlider slider = UISlider.Create(m_Ui.Root, "slider", new Rect(100f, 100f, 440f, 40f), 0, 0, 100, UIStyle.none, UIStyle.none,
                _Value => reported = _Value, SliderLayout.Horizontal);

            // The thumb is as wide as the track is thick (40), so its centre runs from 120 to 520.
            Tap(420f, 120f);

            // (420 − 120) / 400 = 0.75 of the range 0–100 gives 75. The value reaches both the
            // callback and Value.
            Assert.Equal(75.0, reported, 3);
            Assert.Equal(75.0, slider.Value, 3);
            // A value above the maximum of 100 is clamped to 100.
            slider.Value = 500;
            Assert.Equal(100.0, slider.Value, 3);
        }

        /// <summary>
        /// Used as the page type keys for the tabbed window test.
        /// </summary>
        private enum Page
        {
            First,
            Second
        }

        [Fact]
        public void TabbedWindowTabSwitchesThePage()
        {
            List<string> changes = new List<string>();
            UITabbedWindow.DialogPage[] pages =
            {
                new UITabbedWindow.DialogPage { Type = Page.First, Title = "first" },
                new UITabbedWindow.DialogPage { Type = Page.Second, Title = "second", Count = 2 }
            };
            // The page builder creates an empty node named after the page type.
            UITabbedWindow window = UITabbedWindow.Create(m_Ui.Root, "window", new Rect(0f, 0f, 600f, 400f), Page.First, pages,
                (_Node, _Rect, _Type) => UINode.Create(_Node, _Type.ToString(), _Rect, false), UITabbedWindow.ViewMode.FullScreen, false, null);
            window.PageChanged += (_Old, _New) => changes.Add(_Old.Type + ">" + _New.Type);
            // The second page has no root until it is shown, so page contents are built only when
            // first opened.
            Assert.Null(pages[1].Root);

            // Two tabs share the 600 wide, 60 high tab row.
            Tap(450f, 30f);

            // x = 450 lies in the right half of the tab row, 300–600, which belongs to the second
            // tab. Selecting it shows that page, hides the first and raises PageChanged once.
            Assert.Same(pages[1], window.ActivePage);
            Assert.True(pages[1].Root.IsActiveSelf);
            Assert.False(pages[0].Root.IsActiveSelf);
            Assert.Equal(new[] { "First>Second" }, changes);
            // Count = 2 is added to the tab's title in parentheses.
            Assert.Equal("second (2)", pages[1].Tab.Text);
        }

        [Fact]
        public void TextFieldTakesTypedTextConfirmsWithReturnAndRevertsWithEscape()
        {
            UIKeyboard keyboard = UIKeyboard.Instance;
            List<string> committed = new List<string>();
            List<string> reverted = new List<string>();
            int next = 0;
            UITextField field = UITextField.Create(m_Ui.Root, "login", new Rect(100f, 100f, 300f, 50f), "abcdefgh", "login", UIStyle.none, 5, true,
                UIKeyboardType.Email, true);
            field.OnCommitChanges += committed.Add;
            field.OnRevertChanges += reverted.Add;
            field.GotoNextControl = () => next++;
            // The initial text is cut to five characters, matching the 5 passed to Create.
            Assert.Equal("abcde", field.Text);

            // A tap inside the field starts editing and gives its text to the shared keyboard.
            Tap(200f, 120f);
            Assert.True(field.IsEditing);
            Assert.Equal("abcde", keyboard.Text);
            keyboard.Text = "hello world";
            // After one frame the field takes the keyboard text, cut to its first five characters,
            // and commits it.
            PlayerLoop.Frame(0.02f);
            Assert.Equal("hello", field.Text);
            Assert.Equal(new[] { "hello" }, committed);

            // Return arrives as an injected keyboard event. It ends editing, commits the same text
            // again and moves to the next control once.
            UIRender.instance.InjectEvent(new UIEvent { Type = UIEventType.Input, KeyCode = KeyCode.Return, SourceType = UIEventSource.Keyboard });
            PlayerLoop.Frame(0.02f);
            Assert.False(field.IsEditing);
            Assert.Equal(new[] { "hello", "hello" }, committed);
            Assert.Equal(1, next);

            field.BeginEditing();
            keyboard.Text = "typo";
            PlayerLoop.Frame(0.02f);
            // Escape ends editing and brings back the last committed text, "hello". The reverted
            // event reports that text once.
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.Frame(0.02f);
            Assert.False(field.IsEditing);
            Assert.Equal("hello", field.Text);
            Assert.Equal(new[] { "hello" }, reverted);
        }

        [Fact]
        public void MultilineTextFieldDrawsTheCommittedTextInItsRefittedStyle()
        {
            // The area's inner height of 24 takes "hi" at 20 px, "hello big world" only at 12.
            UIStyle style = new UIStyle { FontSize = 20, Padding = new RectOffset(5, 5, 2, 2) };
            // Padding 2 + 2 leaves 24 of the 28 height for text.
            UIMultilineTextField field = UIMultilineTextField.Instantiate(m_Ui.Root, "note", new Rect(0f, 0f, 100f, 28f), string.Empty,
                "hello big world", style, 0, true, UIKeyboardType.Text);
            // The long text does not fit at 20 px, so the field draws it in a refitted style at
            // 12.
            Assert.Equal(12, field.TextStyle.FontSize);

            field.BeginEditing();
            UIKeyboard.Instance.Text = "hi";
            PlayerLoop.Frame(0.02f);
            // After a frame the field takes the new text, "hi", and refits its style back to 20
            // px.
            Assert.Equal(20, field.TextStyle.FontSize);
        }

        [Fact]
        public void LinkedListStacksChildrenAndFollowsTheirSizes()
        {
            // The list starts 0 high and grows to fit its children.
            UILinkedList list = UILinkedList.Create(m_Ui.Root, "list", new Rect(0f, 0f, 300f, 0f), UILinkedList.Direction.Vertical);
            UINode first = UINode.Create(list, "first", new Rect(0f, 0f, 300f, 40f), false);
            UINode second = UINode.Create(list, "second", new Rect(0f, 0f, 300f, 60f), false);

            // The second child is placed below the first, at y = 40, and the list grows to 40 + 60
            // = 100.
            Assert.Equal(40f, second.Rect.y, 3);
            Assert.Equal(100f, list.RectInLCS.height, 3);

            first.RectInLCS = new Rect(0f, 0f, 300f, 10f);
            // Shrinking the first child to 10 moves the second up to y = 10 and shrinks the list
            // to 10 + 60 = 70.
            Assert.Equal(10f, second.Rect.y, 3);
            Assert.Equal(70f, list.RectInLCS.height, 3);
        }

        [Fact]
        public void StyleWrapsAtWordsAndMeasuresLines()
        {
            // 20 px font: narrow characters advance 10.
            UIStyle style = new UIStyle { FontSize = 20, WrapStyle = UIStyle.WrapStyles.Word, Padding = new RectOffset(5, 5, 2, 2) };
            // The 100 width less 5 + 5 padding leaves 90, room for nine 10-px characters. "hello
            // big" is exactly 9 and fits, "world" wraps, and the newline forces "end" onto its own
            // line.
            UIString[] lines = style.SplitText(new UIString("hello big world\nend"), 100f);

            Assert.Equal(new[] { "hello big", "world", "end" }, Array.ConvertAll(lines, _Line => _Line.ToString()));
            // The widest line is 9 × 10 = 90, and three 20-px lines give 60.
            Assert.Equal(new Vector2(90f, 60f), style.CalcSize("hello big world\nend", 100f));
            // With the extra true argument the padding is included: 90 + 10 = 100 wide and 60 + 4
            // = 64 high.
            Assert.Equal(new Vector2(100f, 64f), style.CalcSize("hello big world\nend", 110f, true));
            // At 20 px the text needs two lines, 40 high, which is more than the 24 allowed. The
            // fit style brings it down to 12.
            Assert.Equal(12, style.GetFitStyle("hello big world", 100f, 24f).FontSize);
        }
    }
}
