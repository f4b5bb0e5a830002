/*
 * Presents a dialog for choosing an amount between a fixed minimum and a maximum that a callback
 * supplies, using a slider, minus and plus buttons, a floating value bubble and a confirm button.
 * The slider's raw position is kept in ValueGUI. Value and RoundedAmount derive the amount that is
 * reported from it: Value pins to Max past the over-max threshold, and RoundedAmount rounds to two
 * significant digits. When OverMaxAllowed is set, the slider runs past Max so the user can drag
 * into an over-max zone, where the visible button raises ChipsOverMax instead of ChipsAction.
 * Create builds every child and then calls Update. Update refreshes ranges and texts only when
 * Max, the threshold or the balance text has changed. UpdateVal(double) clamps a new value and
 * redraws the bubble, fill images and buttons.
 */
using UnityEngine;
using System;

public class UIChips : UINode
{
    public UIChips()
    {
    }

    public static UIChips Create(UINode _Group, string _ID, Rect _Rect, string _Title, double _Balance, double _Min, Func<double> _Max, double _DefaultVal, string _ConfirmButtonText, string _OverMaxButtonText = null, Boolean _OverMaxAllowed = false, Func<double> _MaxOver = null, Func<double> _ShowRealTransfValueAfterValue = null)
    {
        UIChips chips = UITools.CreateObject<UIChips>(_Group, _ID);
        chips.Create(_Rect, _Title, _Balance, _Min, _Max, _DefaultVal, _OverMaxAllowed, _ConfirmButtonText, _OverMaxButtonText, _MaxOver, _ShowRealTransfValueAfterValue);
        return chips;
    }

    private double Min { get; set;}

    /// <summary>
    /// Read through the callback on every access, so the limit can change while the dialog is open;
    /// Update notices such changes by comparing against cached values.
    /// </summary>
    private double Max
    {
        get
        {
            return this.m_Max();
        }
    }

    /// <summary>
    /// Top of the slider's range. With over-max allowed, Max is divided by 0.9, e.g. Max 900 gives
    /// 1000, so the last tenth of the track lies beyond Max.
    /// </summary>
    private double MaxGUI
    {
        get
        {
            if (this.OverMaxAllowed)
            {
                return this.Max / 0.9;
            }
            return this.Max;
        }
    }

    private Boolean OverMaxAllowed { get; set;}

    /// <summary>
    /// Create always assigns m_OverMax, defaulting it to the Max callback, so by default this is
    /// simply ValueGUI &gt; Max.
    /// </summary>
    private Boolean OverMax
    {
        get
        {
            return this.m_OverMax != null && this.ValueGUI > this.m_OverMax();
        }
    }

    /// <summary>
    /// The amount as reported, as opposed to ValueGUI, which is where the slider sits; in the
    /// over-max zone it reads as Max.
    /// </summary>
    private double Value
    {
        get
        {
            if (this.OverMax)
            {
                return this.Max;
            }

            return this.ValueGUI;
        }

        set
        {
            this.ValueGUI = value;
        }
    }

    public double ValueGUI
    {
        get;
        set;
    }

    public ChipsOverMaxEventHandler ChipsOverMax { get; set;}

    public ChipsActionEventHandler ChipsAction { get; set;}

    private Rect SliderRect
    {
        get
        {
            return new Rect(this.RectInLCS.x + (this.RectInLCS.width - 424f) * 0.5f, this.RectInLCS.y + 189f, 424f, 87f);
        }
    }

    /// <summary>
    /// Picks the base amount, then rounds it to two significant digits and clamps it to [Min, Max];
    /// anything at or above Max returns Max rounded. Example: 12345 is divided down to 1.2345 with
    /// multiplier 10000, rounds to 1.2 and gives 12000.
    /// </summary>
    private double RoundedAmount
    {
        get
        {
            double amount = 0;
            if (ShowRealTransferValue(Value))
            {
                if (ValueGUI > Max)
                {
                    amount = Max;
                }
                else
                {
                    amount = ValueGUI;
                }
            }
            else
            {
                amount = Value;
            }
            if (amount >= this.Max)
            {
                return Math.Round(this.Max);
            }
            Double multiplier = 1;
            // Scales the amount into [1, 10) and records the power of ten, so the
            // Math.Round(amount, 1) below keeps two significant digits at any magnitude.
            while (amount >= 10)
            {
                amount = amount/10;
                multiplier = multiplier * 10;
            }
            return Math.Round(Math.Min(this.Max, Math.Max(this.Min, Math.Round(amount, 1) * multiplier)));
        }
    }

    /// <summary>
    /// Fraction of the slider track filled, measured against MaxGUI rather than Max. An empty range
    /// returns 0.5 so the division never runs with a zero divisor.
    /// </summary>
    private double PercentValueGUI
    {
        get
        {
            return this.MaxGUI == this.Min ? 0.5 : (this.ValueGUI - this.Min) / (this.MaxGUI - this.Min);
        }
    }

    /// <summary>
    /// Same fraction as PercentValueGUI, but computed from the reported Value and Max.
    /// </summary>
    private double PercentValue
    {
        get
        {
            return this.Max == this.Min ? 0.5 : (this.Value - this.Min) / (this.Max - this.Min);
        }
    }

    /// <summary>
    /// Centers the 210-wide bubble over the thumb centre. The usable track excludes the thumb width
    /// and the padding, and the bubble is shifted left by 105, half its width.
    /// </summary>
    private Rect TransferValueRect
    {
        get
        {
            return new Rect(this.SliderRect.x + this.m_ThumbWidth / 2f + this.m_SliderPadding.left + (this.SliderRect.width - this.m_ThumbWidth - this.m_SliderPadding.horizontal) * (float)this.PercentValueGUI - 105f, this.RectInLCS.y + 202f - 92f + 5f - 15f, 210f, 92f);
        }
    }

    /// <summary>
    /// Horizontal correction that keeps the bubble from running past the slider's left edge (less
    /// 14) or its right limit; it is zero when the bubble already fits.
    /// </summary>
    private Vector2 TransferValueOffset
    {
        get
        {
            Single minX = this.SliderRect.xMin - 14f;
            if (this.TransferValueRect.xMin < minX)
            {
                return new Vector2(minX - this.TransferValueRect.xMin,0);
            }
            Single maxX = this.SliderRect.xMax - this.m_ThumbWidth * 2.5f + 6f;
            if (this.TransferValueRect.xMin > maxX)
            {
                return new Vector2(maxX - this.TransferValueRect.xMin,0);
            }
            return new Vector2(0f, 0f);
        }
    }

    /// <summary>
    /// The filled and empty clip nodes split the track at PercentValueGUI: the full clip covers the
    /// left part, and the empty clip covers the remainder.
    /// </summary>
    private Rect SliderFullClipRect
    {
        get
        {
            return new Rect(this.SliderRect.x, this.SliderRect.y + (this.SliderRect.height - 27f) * 0.5f, this.SliderRect.width * (float)this.PercentValueGUI, 25f);
        }
    }

    private Rect SliderEmptyClipRect
    {
        get
        {
            return new Rect(this.SliderRect.x + this.SliderRect.width * (float)this.PercentValueGUI, this.SliderRect.y + (this.SliderRect.height - 27f) * 0.5f, this.SliderRect.width * (float)(1.0 - this.PercentValueGUI), 25f);
        }
    }

    private Rect SliderFullRect
    {
        get
        {
            return new Rect(0f, 0f, this.SliderRect.width * (float)this.PercentValueGUI, 27f);
        }
    }

    /// <summary>
    /// The empty image spans the whole track width. It is shifted left by the filled width so it
    /// lines up with the track while its clip node shows only the right-hand part.
    /// </summary>
    private Rect SliderEmptyRect
    {
        get
        {
            return new Rect(-this.SliderRect.width * (float)this.PercentValueGUI, 0f, this.SliderRect.width, 27f);
        }
    }

    private String MaxValueText
    {
        get
        {
            return "$" + Utility.CashToCompactString(this.Max);
        }
    }

    private String AmountText
    {
        get
        {
            return Utility.StringFormat(Language.Get("DIALOG_CHIPS_BALANCE"), m_Balance.ToString("C", Utility.CurrencyFormatInfo));
        }
    }

    /// <summary>
    /// Fields must be set before the children are built, because AmountText, MaxValueText, the
    /// slider range and the bubble position all read them.
    /// </summary>
    public void Create(Rect _Rect, string _Title, double _Balance, double _Min, Func<double> _Max, double _DefaultVal, Boolean _OverMaxAllowed, string _ConfirmButtonText, string _OverMaxButtonText, Func<double> _OverMax, Func<double> _ShowRealTransferValueAfterValue)
    {
        base.Create(_Rect);
        // Overrides the size from _Rect with a fixed 723x388 layout; all child positions below are
        // offsets into this box.
        this.RectInLCS = new Rect(this.RectInLCS.x, this.RectInLCS.y, 723f, 388f);
        // A missing Max callback becomes a constant 0. The over-max and real-value thresholds then
        // default to Max, so the code below can call all three without null checks.
        if (_Max == null)
        {
            _Max = () => 0;
        }
        if (_OverMax == null)
        {
            _OverMax = _Max;
        }
        if (_ShowRealTransferValueAfterValue == null)
        {
            _ShowRealTransferValueAfterValue = _Max;
        }
        this.Min = _Min;
        this.OverMaxAllowed = _OverMaxAllowed;
        this.ValueGUI = _DefaultVal;
        this.m_ButtonOverMaxText = _OverMaxButtonText;
        this.m_Max = _Max;
        this.m_OverMax = _OverMax;
        this.m_ShowRealTransferValueAfterValue = _ShowRealTransferValueAfterValue;
        this.m_Balance = _Balance;
        UIText.Create(this, "title", new Rect(this.RectInLCS.x, this.RectInLCS.y, this.RectInLCS.width, 40f), _Title, UIRender.GetStyle("dialog_title"), false, null);
        this.m_AmountLabel = UILabel.Create(this, "amount", new Rect(this.RectInLCS.x + (this.RectInLCS.width - 377f) * 0.5f, this.RectInLCS.y + 48f, 377f, 37f), this.AmountText, UIRender.GetStyle("dialog_round_field"), false, null);
        Rect frameRect = new Rect(this.RectInLCS.x + (this.RectInLCS.width - 696f) * 0.5f, this.RectInLCS.y + 91f, 696f, 196f);
        UIUtils.CreateInnerFrame(this, frameRect, null, false);
        UIButton.Create(this, "button_minus", new Rect(this.RectInLCS.x + 30f + 15f, this.RectInLCS.y + 193f + 13f, 78f, 44f), true, false, false, "-", UIRender.GetStyle("dialog_button_sign"), delegate
        {
            // Inside the over-max zone, minus snaps back to Max. Otherwise it steps down by a
            // tenth of the range, e.g. Min 0 and Max 1000 take 500 to 400; UpdateVal keeps the
            // result from going under Min.
            double newValue = this.ValueGUI > this.Max ? this.Max : this.ValueGUI - (this.Max - this.Min) / 10.0;
            this.UpdateVal(newValue);
        }, UIButtonHoverModificator.AppearingEffect, null);
        UIButton.Create(this, "button_plus", new Rect(this.RectInLCS.xMax - 129f + 15f, this.RectInLCS.y + 193f + 13f, 76f, 44f), true, false, false, "+", UIRender.GetStyle("dialog_button_sign"), delegate
        {
            // Plus is capped at Max, so it never enters the over-max zone; only dragging the
            // slider reaches it.
            double newValue = this.ValueGUI + (this.Max - this.Min) / 10.0;
            newValue = newValue > this.Max ? this.Max : newValue;
            this.UpdateVal(newValue);
        }, UIButtonHoverModificator.AppearingEffect, null);
        // Occupies the same rectangle as the confirm button; UpdateButtons activates exactly one
        // of the two according to OverMax.
        this.m_ButtonMaxOver = UIButton.Create(this, "button_max_over", new Rect(this.RectInLCS.x + (this.RectInLCS.width - 258f) * 0.5f + 15f, this.RectInLCS.y + 294f + 13f, 228f, 51f), true, false, false, this.m_ButtonOverMaxText, UIRender.GetStyle("dialog_button_max_over"), delegate
        {
            if (this.OverMax)
            {
                if (this.ChipsOverMax != null)
                {
                    this.ChipsOverMax();
                }
                return;
            }
            
            if (this.ChipsAction != null)
            {
                this.ChipsAction(this.RoundedAmount);
            }
        }, UIButtonHoverModificator.AppearingEffect, null);
        this.m_ButtonConfirm = UIButton.Create(this, "button_confirm", new Rect(this.RectInLCS.x + (this.RectInLCS.width - 258f) * 0.5f + 15f, this.RectInLCS.y + 294f + 13f, 228f, 51f), true, false, false, _ConfirmButtonText, UIRender.GetStyle("dialog_button_positive"), delegate
        {
            if (this.OverMax)
            {
                if (this.ChipsOverMax != null)
                {
                    this.ChipsOverMax();
                }
                return;
            }
            
            if (this.ChipsAction != null)
            {
                this.ChipsAction(this.RoundedAmount);
            }
        }, KeyCode.Return, UIButtonHoverModificator.AppearingEffect, null);
        UIText.Create(this, "min_value", new Rect(this.RectInLCS.x + 33f, this.RectInLCS.y + 130f, 102f, 43f), "$" + Utility.CashToCompactString(this.Min), UIRender.GetStyle("dialog_transfer_minmax_value"), false, null);
        UIText.Create(this, "min_title", new Rect(this.RectInLCS.x + 33f, this.RectInLCS.y + 173f, 102f, 21f), Language.Get("GENERAL_MIN"), UIRender.GetStyle("dialog_transfer_minmax_title"), false, null);
        this.m_MaxTextValue = UIText.Create(this, "max_value", new Rect(this.RectInLCS.xMax - 132f, this.RectInLCS.y + 130f, 102f, 43f), this.MaxValueText, UIRender.GetStyle("dialog_transfer_minmax_value"), false, null);
        UIText.Create(this, "max_title", new Rect(this.RectInLCS.xMax - 132f, this.RectInLCS.y + 173f, 102f, 21f), Language.Get("GENERAL_MAX"), UIRender.GetStyle("dialog_transfer_minmax_title"), false, null);
        this.m_SliderFullClip = UINode.Create(this, "slider_full_clip", this.SliderFullClipRect, false);
        this.m_SliderFullClip.EnableAttribute(UIAttributeClipping.ID, true);
        this.m_SliderEmptyClip = UINode.Create(this, "slider_empty_clip", this.SliderEmptyClipRect, false);
        this.m_SliderEmptyClip.EnableAttribute(UIAttributeClipping.ID, true);
        this.m_SliderStyle = UIRender.GetStyle("dialog_transfer_slider");
        this.m_SliderThumbStyle = UIRender.GetStyle("dialog_transfer_slider_thumb");
        // Slider moves are rounded to whole units before they reach UpdateVal.
        this.m_Slider = UISlider.Create(this, "slider", this.SliderRect, this.ValueGUI, this.Min, this.MaxGUI, this.m_SliderStyle, this.m_SliderThumbStyle, obj => this.UpdateVal(Math.Round(obj)), SliderLayout.Horizontal);
        // The thumb width and the padding must be read before UITransferValue.Instantiate, because
        // TransferValueRect depends on them.
        this.m_ThumbWidth = this.m_SliderThumbStyle.SpriteSize.width;
        this.m_SliderPadding = this.m_SliderStyle.Padding;
        
        this.m_TransferValue = UITransferValue.Instantiate(this, this.TransferValueRect);
        this.Update();
    }

    private void Update()
    {
        // The cached values start as null, so the first call, made at the end of Create, always
        // refreshes. Later calls do work only when Max, the over-max threshold or the balance text
        // has changed.
        if (this.m_PreviousMax == (Double)(this.Max) && this.m_PreviousMaxOver == (Double)(this.m_OverMax()) && this.m_PreviousAmountText == this.AmountText)
        {

            return;
        }
        this.m_PreviousMax = this.Max;
        this.m_PreviousMaxOver = this.m_OverMax();
        this.m_PreviousAmountText = this.AmountText;
        // UpdateVal runs before the slider's range is reset; SetValueForced then pushes the
        // current ValueGUI into the slider's new range.
        this.UpdateVal();
        if (this.m_Slider.IsNotNULL())
        {
            this.m_Slider.Min = this.Min;
            this.m_Slider.Max = this.MaxGUI;
            this.m_Slider.SetValueForced(this.ValueGUI);
        }
        if (this.m_MaxTextValue.IsNotNULL())
        {
            this.m_MaxTextValue.Text = this.MaxValueText;
        }
        if (this.m_AmountLabel.IsNotNULL())
        {
            this.m_AmountLabel.Text = this.AmountText;
        }
    }

    private void UpdateButtons()
    {
        if (this.m_ButtonConfirm.IsNotNULL())
        {
            this.m_ButtonConfirm.gameObject.SetActive(!this.OverMax);
        }
        if (this.m_ButtonMaxOver.IsNotNULL())
        {
            this.m_ButtonMaxOver.gameObject.SetActive(this.OverMax);
        }
    }

    /// <summary>
    /// Never true while the slider sits above Max. Otherwise true once the amount exceeds the
    /// threshold callback, which by default is Max itself.
    /// </summary>
    private Boolean ShowRealTransferValue(double _Value)
    {
        if (this.ValueGUI > this.Max)
        {
            return false;
        }
        return _Value > this.m_ShowRealTransferValueAfterValue();
    }

    private void UpdateVal()
    {
        this.UpdateButtons();
        // A ">" prefix marks the bubble while in the over-max zone, unless the real value is being
        // shown.
        String prefix = this.ShowRealTransferValue(this.Value) ? string.Empty : (this.OverMax ? ">" : string.Empty);
        if (this.m_TransferValue != null)
        {
            this.m_TransferValue.Text = prefix + this.RoundedAmount.ToString("C", Utility.CurrencyFormatInfo);
            // Offset has to be set before Rect, because only the Rect setter repositions the
            // bubble's images and label using the offset.
            this.m_TransferValue.Offset = this.TransferValueOffset;
            this.m_TransferValue.Rect = this.TransferValueRect;
        }
        if (this.m_Slider.IsNotNULL())
        {
            this.m_Slider.Value = this.ValueGUI;
        }
        if (this.m_SliderFullClip.IsNotNULL())
        {
            this.m_SliderFullClip.Rect = this.SliderFullClipRect;
        }
        if (this.m_SliderEmptyClip.IsNotNULL())
        {
            this.m_SliderEmptyClip.Rect = this.SliderEmptyClipRect;
        }
        // The filled image exists only while the fill fraction is not 0, and the empty image only
        // while it is not 1. Each one is created on first need and resized afterwards.
        if (this.PercentValueGUI != 0.0)
        {
            if (this.m_SliderFull.IsNULL())
            {
                this.m_SliderFull = UIImage.Create(this.m_SliderFullClip, "slider_full", this.SliderFullRect, UIRender.GetStyle("dialog_transfer_slider_full"));
            }
            else
            {
                this.m_SliderFull.Rect = this.SliderFullRect;
            }
        }
        else
        {
            if (this.m_SliderFull.IsNotNULL())
            {
                this.m_SliderFull.Remove(-1f);
            }
        }
        if (this.PercentValueGUI != 1.0)
        {
            if (this.m_SliderEmpty.IsNULL())
            {
                this.m_SliderEmpty = UIImage.Create(this.m_SliderEmptyClip, "slider_empty", this.SliderEmptyRect, UIRender.GetStyle("dialog_transfer_slider_empty"));
            }
            else
            {
                this.m_SliderEmpty.Rect = this.SliderEmptyRect;
            }
        }
        else
        {
            if (this.m_SliderEmpty.IsNotNULL())
            {
                this.m_SliderEmpty.Remove(-1f);
            }
        }
    }

    /// <summary>
    /// Clamps to MaxGUI first and Min second, so if Min exceeds MaxGUI (e.g. a Max callback
    /// returning 0 with Min 100), the value ends up at Min.
    /// </summary>
    private void  UpdateVal(double _NewVal)
    {
        this.ValueGUI = _NewVal;
        if (this.ValueGUI > this.MaxGUI)
        {
            this.ValueGUI = this.MaxGUI;
        }
        if (this.ValueGUI < this.Min)
        {
            this.ValueGUI = this.Min;
        }
        this.UpdateVal();
    }

    private const double OVER_MAX_SECTION = 0.1;

    private UITransferValue m_TransferValue;

    private UIImage m_SliderFull;

    private UIImage m_SliderEmpty;

    private UINode m_SliderEmptyClip;

    private UINode m_SliderFullClip;

    private UISlider m_Slider;

    private UIStyle m_SliderStyle;

    private UIStyle m_SliderThumbStyle;

    private float m_ThumbWidth;

    private RectOffset m_SliderPadding;

    private UIButton m_ButtonMaxOver;

    private UIButton m_ButtonConfirm;

    private String m_ButtonOverMaxText;

    private String m_ButtonBuyAndPlayText;

    private double m_Balance;

    private Func<double> m_Max;

    private Func<double> m_OverMax;

    private Func<double> m_ShowRealTransferValueAfterValue;

    private double? m_PreviousMax;

    private double? m_PreviousMaxOver;

    private String m_PreviousAmountText;

    private UIText m_MaxTextValue;

    private UILabel m_AmountLabel;

    /// <summary>
    /// The floating amount bubble: a left image, a right image and a label, all created on the
    /// parent dialog and laid out from one rectangle and a horizontal offset.
    /// </summary>
    private class UITransferValue
    {
        public UITransferValue()
        {
        }

        public static UITransferValue Instantiate(UINode _Parent, Rect _Rect)
        {
            UITransferValue transferValue = new UITransferValue();
            transferValue.Create(_Parent, _Rect);
            return transferValue;
        }

        public void Create(UINode _Parent, Rect _Rect)
        {
            this.m_Rect = _Rect;
            this.m_ImageLeft = UIImage.Create(_Parent, "transfer_value_left", this.LeftImageRect, UIRender.GetStyle("dialog_transfer_value_left"));
            this.m_ImageRight = UIImage.Create(_Parent, "transfer_value_right", this.RightImageRect, UIRender.GetStyle("dialog_transfer_value_right"));
            this.m_Label = UIText.Create(_Parent, "transfer_value_label", this.m_Rect, string.Empty, UIRender.GetStyle("dialog_transfer_value_text"), false, null);
        }

        public String Text
        {
            get
            {
                return this.m_Label.Text;
            }
            set
            {
                this.m_Label.Text = value;
            }
        }

        public Rect Rect
        {
            get
            {
                return this.m_Rect;
            }
            
            set
            {
                this.m_Rect = value;
                this.m_ImageLeft.Rect = this.LeftImageRect;
                this.m_ImageRight.Rect = this.RightImageRect;
                this.m_Label.Rect = new Rect(value.x + this.m_Offset.x, value.y, value.width, value.height);
            }
        }

        /// <summary>
        /// Only stores the shift; it takes effect on the next Rect assignment.
        /// </summary>
        public Vector2 Offset
        {
            get
            {
                return this.m_Offset;
            }
            set
            {
                this.m_Offset = value;
            }
        }

        /// <summary>
        /// The left half starts at x plus the offset and is half the width plus 13, minus the
        /// offset. The right half begins where the left ends, so the seam stays fixed at x+118 for
        /// a width of 210, while the outer edges move with the offset.
        /// </summary>
        private Rect LeftImageRect
        {
            get
            {
                return new Rect(this.m_Rect.x + this.m_Offset.x, this.m_Rect.y, this.m_Rect.width * 0.5f + 13f - this.m_Offset.x, this.m_Rect.height);
            }
        }

        private Rect RightImageRect
        {
            get
            {
                return new Rect(this.m_Rect.x + this.m_Offset.x + this.LeftImageRect.width, this.m_Rect.y, this.m_Rect.width - this.LeftImageRect.width, this.m_Rect.height);
            }
        }

        private UIText m_Label;

        private UIImage m_ImageLeft;

        private UIImage m_ImageRight;

        private Rect m_Rect;

        private Vector2 m_Offset;
    }
    #region Delegates
    /// <summary>
    /// Receives RoundedAmount when the confirm button or the over-max button is pressed outside the
    /// over-max zone.
    /// </summary>
    public delegate void ChipsActionEventHandler(double _Amount);

    public delegate void ChipsOverMaxEventHandler();

    public delegate double ChipsRoundEventHandler(double _Amount);
    #endregion
}
