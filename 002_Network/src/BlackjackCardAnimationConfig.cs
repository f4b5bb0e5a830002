using UnityEngine;
using System.Linq;

/// <summary>
/// Provides animation curves for blackjack cards animation
/// 
/// Contains all possible curves to animate on cards
/// </summary>
public class BlackjackCardAnimationConfig : MonoBehaviour
{
	//animations on to/from table animations
	//on bottom 
	//(out of table point to final hand point) - in curve - (TableTopPoint to TableBottomPoint) - out curve - (table bottom to final hand point)
	public AnimationCurve AnimationUp2Table;
	public AnimationCurve AnimationTable2Hand;
	public float Up2HandPoint = 0.7f;
	public float Up2HandScale = 1.0f;

	//get card from the deck animation
	public AnimationCurve AnimationHand2Deck;
	public AnimationCurve AnimationRotateDeck; //rotation from one deck to another deck animation

	public float VarianceRotate = 30f;
	public float Rotate2Deck = 60f;
	public float DealDelay = 0.5f;
	public float DeckDelay = 0.165f;//delay between card shutting off the deck
	public float DeckRotateDelay = 0.165f;//delay between max and min animation

	//split animation
	public AnimationCurve AnimationSplit;

	public AnimationCurve AnimationHand;

	public AnimationCurve AnimationFade;
	public AnimationCurve AnimationDownFade;

	/// <summary>
	/// The length of a curve is the time of its last key, so a curve whose last key sits at 0.8
	/// plays for 0.8 seconds. A null curve or one with no keys gives 0, which callers get as no
	/// duration at all.
	/// </summary>
	public static float GetAnimationLength(AnimationCurve _Animation)
	{
		if (_Animation != null && _Animation.keys != null && _Animation.keys.Length > 0)
			return _Animation.keys[_Animation.keys.Length - 1].time;
		return 0f;
	}
}
