/*
 * Opens the daily bonus dialog: it asks the server for fresh bonus data, then builds a modal
 * dialog whose content is supplied by UIMarathonBonus. It also plays the show and hide animations
 * and logs statistics when the dialog opens and closes. On removal it claims the bonus, plays a
 * claim sound and may chain a follow-up dialog. The close lambda built in Create is the one path
 * that plays the hide animation. When it gets a reward item, three coroutines run side by side:
 * the dialog shrinks, the item flies to the screen's centre, and stars burst around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIDialogMarathonBonus
{
    /// <summary>
    /// Close reasons passed to StatisticManager.LogDailyBonus3Hide; the shown code reports only
    /// CloseButton and OutsideDialog.
    /// </summary>
    public enum CloseActionType
    {
        CloseButton = 1,
        Button = 2,
        Item = 3,
        OutsideDialog = 4,
    }

    static Action<DailyBonusInfo> claimAction;
    // ============================================================================================================
    /* 
                                                        PUBLIC
    */
    // ============================================================================================================

    public static void Instantiate(bool _IsAutoOpenedDialog = true)
    {
        // The flag is set before the request is sent, so it is already set by the time the dialog
        // is built; a successful claim in ClaimBonus clears it again.
        if (Account.instance.DailyBonusInfo.IsAvailable)
        {
            Account.instance.MarathonDailyBonus.ShownWhenAvailable = true;
        }

        UIProcessing.Instantiate();
        // Both callbacks destroy the UIProcessing instance and still create the dialog; on error
        // the cached DailyBonusInfo is used instead of the server's reply.
        GameClient.instance.Send(new Network.Packets.SeeDailyBonus((DailyBonusInfo r) =>
        {
            Account.instance.DailyBonusInfo = r;
            UIProcessing.DestroyInstance();
            Create(_IsAutoOpenedDialog);
        },
        (_Error) =>
        {
            UIProcessing.DestroyInstance();
            Create(_IsAutoOpenedDialog);
            Print.LogError("See dail bonus error: " + _Error);
        }));
    }

    // ============================================================================================================
    /* 
                                                        STATIC
    */
    // ============================================================================================================

    const float FLY_TIME = 0.3f;
    const float STAY_TIME = 0.6f;
    const float FADE_TIME = 0.3f;
    const float SCALE_UP = 1.05f;
    const float SCALE_TIME = 0.16f;
    const int STARS_MULT = 2;


    /// <summary>
    /// Equals FLY_TIME + STAY_TIME + FADE_TIME, which is 1.2 s, the length of the three phases of
    /// AnimateRewardCoroutine; AnimateHide waits this long before closing.
    /// </summary>
    static float RewardAnimationTime
    {
        get { return 0.3f + 0.6f + 0.3f; }
    }

    static void Create(bool _IsAutoOpenedDialog)
    {
        // Narrow viewports get at most 890 wide, wider ones at most 1090, always leaving a 20-unit
        // margin per side; for example, a width of 1000 gives min(960, 890) = 890, and 1280 gives
        // min(1240, 1090) = 1090.
        Vector2 size = UICamera.viewPort.width < 1130f ? new Vector2(Mathf.Min(UICamera.viewPort.width - 40f, 890f), 597f) : new Vector2(Mathf.Min(UICamera.viewPort.width - 40f, 1090f), 597f);
        UIDialogModal dialog = null;
        UINode pivot = null;

        // Shared by the lambdas below so OnRemove can tell a close through the buttons from a
        // removal by any other route, such as a tap outside.
        bool closeClicked = false;
        // The parameter is the reward item to animate, or null for a plain close. Clearing pivot
        // afterwards makes any later call a no-op, so the hide animation cannot start twice.
        Action<UIMarathonBonusItem> close = (_AnimatingNode) =>
        {
            closeClicked = true;

            if (pivot.IsNotNULL())
            {
                pivot.StartCoroutine(AnimateHide(pivot, pivot, () =>
                {
                    if (dialog.IsNotNULL())
                    {
                        dialog.Remove(false);
                    }
                }, _AnimatingNode, dialog));

                pivot = null;
            }
        };

        // Window frame close button handler: logs the CloseButton reason and then runs the same
        // close path with no item.
        Action dialogClosed = () =>
        {
            closeClicked = true;

            StatisticManager.LogDailyBonus3Hide(CloseActionType.CloseButton);
            close(null);
        };

        dialog = UIDialogModal.Instantiate("MarathonBonusDialog", new UISize(size.x, size.y), (UnityEngine.Rect _DialogRect) =>
        {
            // Content factory called by UIDialogModal with the dialog rect; the pivot is created
            // here so that close and AnimateShow can later scale it as a whole.
            pivot = UINode.Create(null, "dialog_pivot", new Rect(0.5f * _DialogRect.width, 0, _DialogRect.width, _DialogRect.height), true);
            UIWindowFrame.Create(pivot, "window", pivot.RectInLCS, (UINode _Frame, Rect _FrameRect) =>
            {
                return UIMarathonBonus.Create(_Frame, "marathon_bonus", _FrameRect, close).Rect;
            }, dialogClosed);
            pivot.StartCoroutine(AnimateShow(pivot, pivot));
            return pivot;
        });

        SoundStore soundStore = UITools.InstantiateObject<SoundStore>(dialog, "sound_store", "DailyBonusSoundStore");
        soundStore.Initialize();

        // Captured before the ClaimBonus calls below can replace DailyBonusInfo, so OnRemove still
        // knows the bonus was available when the dialog opened.
        bool bonusIsAvailable = Account.instance.DailyBonusInfo.IsAvailable;
        List<DailyBonusInfo.Prize> prizes = new List<DailyBonusInfo.Prize>();
        // Assumes Prizes holds at least DaysToShowCount entries.
        for (int i = 0; i < UIMarathonBonus.DaysToShowCount; i++)
        {
            prizes.Add(Account.instance.DailyBonusInfo.Prizes[i]);
        }

        LogDailyBonus3Show(_IsAutoOpenedDialog, prizes.GetRange(0, Mathf.Min(UIMarathonBonus.DaysToShowCount, prizes.Count)));

        dialog.OnRemove += (obj) =>
        {
            // closeClicked is still false only when the dialog was removed without going through
            // close or dialogClosed.
            if (!closeClicked)
            {
                StatisticManager.LogDailyBonus3Hide(CloseActionType.OutsideDialog);
            }

            if (Account.instance.DailyBonusInfo.IsAvailable)
            {
                LogDailyBonus3Show(_IsAutoOpenedDialog, prizes.GetRange(0, Mathf.Min(UIMarathonBonus.DaysToShowCount, prizes.Count)));
            }

            // ClaimBonus sends a request only while DailyBonusInfo still reports the bonus as
            // available, so this second call has an effect only if the earlier claim has not yet
            // replaced that info.
            ClaimBonus();

            if (bonusIsAvailable || Account.instance.DailyBonusInfo.IsAvailable)
            {
                if (soundStore != null)
                {
                    soundStore.PlaySfx2D("claim");
                }
            }

            // Only automatically opened dialogs chain into a follow-up; the push notification
            // prompt takes precedence over the social login reward.
            if (Account.instance != null && _IsAutoOpenedDialog)
            {
                if (Account.instance.EnableNotificaitonInfo.CanShowAfterDailyBonus)
                {
                    UIDialogEnablePushNotifications.Instantiate();
                }
                else if (Account.instance.SocialLoginRewardInfo.CanShow)
                {
                    UIDialogSocialLoginReward.Instantiate();
                }
            }
        };

        // Claims right away while the dialog is open; OnRemove calls ClaimBonus once more.
        ClaimBonus();
    }

    /// <summary>
    /// Logs the prizes trimmed to at most DaysToShowCount, along with the current day's prize and
    /// the time left from MarathonDailyBonus.
    /// </summary>
    static void LogDailyBonus3Show(bool _IsAutoOpenedDialog, List<DailyBonusInfo.Prize> _Prizes)
    {
        StatisticManager.LogDailyBonus3Show(_IsAutoOpenedDialog, _Prizes.GetRange(0, Mathf.Min(UIMarathonBonus.DaysToShowCount, _Prizes.Count)), Account.instance.MarathonDailyBonus.CurrentDayPrize, Account.instance.MarathonDailyBonus.LeftTime);
    }

    static IEnumerator AnimateShow(MonoBehaviour _MonoBehaviour, UINode _Transform)
    {
        // Waits 0.1 s first; if the pivot has been destroyed by then, no animation runs.
        yield return new WaitForSeconds(0.1f);
        if (_MonoBehaviour == null) { yield break; }

        _MonoBehaviour.StartCoroutine(Coroutines.ColorLerp(_Transform, new Color(1f, 1f, 1f, 0.1f), new Color(1f, 1f, 1f, 1f), 0.3f));
        // The alpha fade from 0.1 to 1 runs in parallel while the scale goes from 0.1 to 1.1 over
        // 0.16 s, then settles elastically back to 1 over 0.3 s.
        yield return _MonoBehaviour.StartCoroutine(Coroutines.ScaleLerp(_Transform.transform, new Vector3(0.1f, 0.1f, 0.1f), new Vector3(SCALE_UP + 0.05f, SCALE_UP + 0.05f, SCALE_UP + 0.05f), SCALE_TIME));
        yield return _MonoBehaviour.StartCoroutine(Coroutines.ScaleEaseOutElastic(_Transform.transform, new Vector3(SCALE_UP + 0.05f, SCALE_UP + 0.05f, SCALE_UP + 0.05f), new Vector3(1f, 1f, 1f), 0.3f));
    }

    static IEnumerator AnimateHide(MonoBehaviour _MonoBehaviour, UINode _Transform, Action _Close, UIMarathonBonusItem _AnimNode, UIDialog _Dialog)
    {
        // With no host left to run coroutines, the close callback runs at once so the dialog is
        // still removed.
        if (_MonoBehaviour == null)
        {
            if (_Close != null)
            {
                _Close();
            }
            yield break;
        }

        Rect itemRect = new Rect();
        UINode pivot = null;
        UINode prevStars = null;
        List<UIWinStar> stars = null;
        // Sets up a pivot of the item's size under the dialog, with 70 stars placed along its
        // border, before any animation begins.
        if (_AnimNode.IsNotNULL())
        {
            itemRect = _AnimNode.RectInWCS;
            pivot = UINode.Create(_Dialog, "pivot", new Rect(0, 0, itemRect.width, itemRect.height), true);
            prevStars = UINode.Create(pivot, "prev", pivot.RectInLCS, true);
            stars = new List<UIWinStar>(7 * 10);
            for (int i = 0; i < 7 * 10; ++i)
            {
                stars.Add(UIWinStar.CreateAtRectBorder(pivot, "star", new Rect(pivot.RectInLCS.x, pivot.RectInLCS.y, pivot.RectInLCS.width, pivot.RectInLCS.height - 2f), UIRender.GetStyle("game_opponent_start").SpriteSize));
            }
        }

        // Swells the dialog 1 to 1.05; the reward timing is measured from the end of this step.
        yield return _MonoBehaviour.StartCoroutine(Coroutines.ScaleLerp(_Transform.transform, Vector3.one, SCALE_UP * Vector3.one, SCALE_TIME));
        double start = Time.time;

        if (_AnimNode.IsNotNULL())
        {
            Vector2 itemPos = new Vector2(_AnimNode.RectInWCS.center.x, _AnimNode.RectInWCS.center.y);
            float scaleUp = 0.05f;

            // Moves the item out of the dialog content into its own pivot, so the item keeps
            // showing while the dialog shrinks to zero.
            _AnimNode.Parent.UnlinkChild(_AnimNode);
            prevStars.LinkChild(_AnimNode);

            _AnimNode.Offset = new Vector2(-0.5f * itemRect.width, -0.5f * itemRect.height);
            // The item is offset by half its size so the pivot sits at its centre; the extra half
            // of the 5% growth makes up for the 1.05 scale applied on the next line.
            pivot.Offset = itemPos + 0.5f * scaleUp * new Vector2(itemRect.width, itemRect.height);
            pivot.transform.localScale = (1.0f + scaleUp) * Vector3.one;


            _AnimNode.StartCoroutine(AnimateRewardCoroutine(pivot, _AnimNode, stars, _Dialog));
        }

        // Shrinks the dialog to nothing over 0.2 s while the reward coroutine keeps running on the
        // item.
        yield return _MonoBehaviour.StartCoroutine(Coroutines.ScaleLerp(_Transform.transform, 1.1f * Vector3.one, 0f * Vector3.one, 0.2f));

        // Holds the close until the full 1.2 s reward animation has played, or stops early if the
        // item is destroyed.
        while (_AnimNode.IsNotNULL() && (Time.time - start < RewardAnimationTime))
        {
            yield return null;
        }

        if (_Close != null)
        {
            _Close();
        }
    }

    static IEnumerator AnimateRewardCoroutine(UINode _Pivot, UIMarathonBonusItem _Item, List<UIWinStar> _Stars, UIDialog _Dialog)
    {
        UINode claimItem = _Pivot;

        Vector2 startPos = new Vector2(claimItem.Offset.x, claimItem.Offset.y);
        // Flies only horizontally to the camera's centre x and keeps the current y.
        Vector2 stopPos = new Vector2(0.5f * UICamera.width, claimItem.Offset.y);

        float startTime = Time.time;

        _Pivot.StartCoroutine(StarsRoutine(_Pivot, _Stars));

        while (true)
        {
            // Phase 1 of 3: over 0.3 s the flag text and image fade out while the pivot moves with
            // ease-in motion.
            float phase = Mathf.Clamp01((Time.time - startTime) / FLY_TIME);
            if (_Item.FlagText.IsNotNULL())
            {
                _Item.FlagText.SetAlpha(1 - phase);
            }
            if (_Item.FlagImage.IsNotNULL())
            {
                _Item.FlagImage.SetAlpha(1 - phase);
            }

            float timeTillEnd = Mathf.Max((startTime + FLY_TIME) - Time.time, 0);
            float movePhase = Utility.EaseInQuadFunc(0, 1f, phase);

            claimItem.Offset = Vector2.Lerp(startPos, stopPos, movePhase);

            // The offset for phase 1 has already been set when this check passes, so the item
            // always ends exactly at stopPos.
            if (Mathf.Approximately(0, timeTillEnd)) { break; }

            yield return null;
        }

        // Phase 2: the back glow is turned on and, over 0.6 s, its alpha rises to 0.5.
        _Item.BackGlow.gameObject.SetActive(true);
        _Item.BackGlow.transform.localScale = new Vector3(1.07f, SCALE_UP, 1.07f);
        startTime = Time.time;

        while (true)
        {
            float phase = Mathf.Clamp01((Time.time - startTime) / STAY_TIME);

            _Item.BackGlow.SetAlpha(0.5f * phase);

            if (Mathf.Approximately(phase, 1.0f))
            {
                break;
            }

            yield return null;
        }

        startTime = Time.time;
        while (true)
        {
            float phase = Mathf.Clamp01((Time.time - startTime) / FADE_TIME);

            // Phase 3: the fourth power keeps the fade slow at first; for example, half way
            // through gives 0.5^4 = 0.0625 before easing.
            phase = Mathf.Pow(phase, 4f);
            phase = Utility.EaseInQuadFunc(0f, 1f, phase);
            _Dialog.SetAlpha(1f - phase);

            // Grows the pivot from 1.05 to 1.4 as the whole dialog fades out.
            claimItem.transform.localScale = (SCALE_UP * Vector3.one) + 0.35f * phase * Vector3.one;

            if (Mathf.Approximately(phase, 1.0f)) { break; }

            yield return null;
        }
    }

    static IEnumerator StarsRoutine(UINode _Pivot, List<UIWinStar> _Stars)
    {
        int mult = 3;

        float PrevStarTime = 0;
        float ShowWinnerStartTime = Time.time;
        float m_ShowTime = 1.2f;

        while (true)
        {
            if (Time.time - ShowWinnerStartTime < m_ShowTime)
            {
                if (Time.time - PrevStarTime > 2f)
                {
                    PrevStarTime = Time.time;

                    // Both bounds of the range are 3 × 35 = 105, so the count is 105 capped at 70
                    // − 1 = 69 stars.
                    int starNum = Mathf.Min(UnityEngine.Random.Range(Mathf.RoundToInt(mult / 1f) * (7 * 5), Mathf.RoundToInt(mult / 1f) * (7 * 5)), _Stars.Count - 1);

                    for (int i = 0; i < starNum; ++i)
                    {
                        // Each star starts after a random delay from 0 to 1.485 s in steps of
                        // 0.015 s.
                        float delay = 1.5f * UnityEngine.Random.Range(0, 100) / 100;
                        _Stars[i].StartAnimation(delay);
                    }
                }

                yield return null;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Runs only while the bonus is available. Either callback hands its info to claimed, which
    /// ignores null, so a failure with no info leaves ShownWhenAvailable and DailyBonusInfo as they
    /// were.
    /// </summary>
    static void ClaimBonus()
    {
        Action<DailyBonusInfo> claimed = (_Info) =>
        {
            if (_Info != null)
            {
                Account.instance.MarathonDailyBonus.ShownWhenAvailable = false;
                Account.instance.DailyBonusInfo = _Info;
            }
        };

        if (Account.instance.DailyBonusInfo.IsAvailable)
        {
            GameClient.instance.Send(new Network.Packets.ClaimDailyBonus(false, (_Info) =>
            {
                Print.Log("Daily bonus claimed successed");
                Account.instance.MarathonDailyBonus.SaveClaimTime();
                claimed(_Info);
            }, (_Info, _Error) =>
            {
                // The error callback may still carry updated info, which is applied just as it is
                // on success.
                Print.LogError("Couldn't claim daily bonus: " + _Error);
                claimed(_Info);
            }));
        }
    }
}
