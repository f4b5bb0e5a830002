using UnityEngine;

public class SupportItem
{
	public SupportQuestionType QuestionType;
	public string NameKey;
	public string DescriptionKey;

	public SupportItem(string _NameKey, string _DescriptionKey, SupportQuestionType _QuestionType)
	{
		NameKey = _NameKey;
		DescriptionKey = _DescriptionKey;
		QuestionType = _QuestionType;
	}
}
