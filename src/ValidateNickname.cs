using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Checks a proposed nickname and returns a localized message for the first rule it breaks, or
/// string.Empty when it passes. Start fills the table of allowed inclusive character ranges, which
/// the character check needs. Validate then runs the checks in a fixed order: empty, allowed
/// characters, leading space, double space, maximum length and minimum length. Each check returns
/// string.Empty on success. A caller can therefore treat any non-empty result as an error to
/// display.
/// </summary>
public class ValidateNickname : MonoBehaviour
{
	private LanguageController languageController = null;
	private PickAvatarAndNicknameSceneController sceneController = null;
	private InputField nicknameInputField = null;
	private List<UnicodeCharactersRange> charactersRanges = null;
	/// <summary>
	/// Extra single characters allowed on top of the ranges.
	/// </summary>
	private readonly char[] validCharacters = new char[] { ' ', '_', '-', '!', '.' };
	/// <summary>
	/// Counts every character, spaces included.
	/// </summary>
	private int maximumLength = 25;

	void Start()
	{
		sceneController = GetComponent<PickAvatarAndNicknameSceneController>();
		languageController = FindObjectOfType<LanguageController>();
		FillUpCharactersRange();
	}

	/// <summary>
	/// Each range is inclusive at both ends, and a character needs to fall in any one of them, so
	/// the order of entries does not matter.
	/// </summary>
	void FillUpCharactersRange()
	{
		charactersRanges = new List<UnicodeCharactersRange>();
		charactersRanges.Add(new UnicodeCharactersRange((char)48, (char)57));
		charactersRanges.Add(new UnicodeCharactersRange((char)65, (char)90));
		charactersRanges.Add(new UnicodeCharactersRange((char)97, (char)122));
		charactersRanges.Add(new UnicodeCharactersRange((char)256, (char)383));
		charactersRanges.Add(new UnicodeCharactersRange((char)211, (char)211));
		charactersRanges.Add(new UnicodeCharactersRange((char)243, (char)243));
		charactersRanges.Add(new UnicodeCharactersRange((char)1024, (char)1119));
		charactersRanges.Add(new UnicodeCharactersRange((char)0x3000, (char)0x303f));
		charactersRanges.Add(new UnicodeCharactersRange((char)0x3040, (char)0x309f));
		charactersRanges.Add(new UnicodeCharactersRange((char)0x30a0, (char)0x30ff));
		charactersRanges.Add(new UnicodeCharactersRange((char)0xff00, (char)0xffef));
		charactersRanges.Add(new UnicodeCharactersRange((char)19968, (char)40879));
		charactersRanges.Add(new UnicodeCharactersRange((char)128, (char)255));
	}

	/// <summary>
	/// Order matters: the leading-space check reads the first character, which exists only because
	/// empty input has already been rejected.
	/// </summary>
	public string Validate(string inputText)
	{
		string validationText = CheckForEmptyInput(inputText);

		if (validationText != string.Empty)
		{
			return validationText;
		}

		validationText = CheckForValidCharacters(inputText);

		if (validationText != string.Empty)
		{
			return validationText;
		}

		validationText = CheckForSpaceOnBeginning(inputText);

		if (validationText != string.Empty)
		{
			return validationText;
		}

		validationText = CheckForDoubleSpace(inputText);

		if (validationText != string.Empty)
		{
			return validationText;
		}

		validationText = CheckForMaximumLength(inputText);

		if (validationText != string.Empty)
		{
			return validationText;
		}

		validationText = CheckForMinimumLength(inputText);

		if (validationText != string.Empty)
		{
			return validationText;
		}

		return validationText;
	}

	private string CheckForEmptyInput(string inputText)
	{
		string validationText = string.Empty;

		if (inputText.Length <= 0)
		{
			validationText = languageController.GetLocalizedString("NicknameValidation_Empty");
		}
		
		return validationText;
	}

	private string CheckForValidCharacters(string inputText)
	{
		var inputTextChars = inputText.ToCharArray();
		List<char> invalidChars = new List<char>();
		string validationText = string.Empty;

        // A character is valid if it falls in any range or equals one of the extra characters;
        // otherwise it is collected. Duplicates are collected separately, so "##" counts as two.
        for (int i = 0; i < inputTextChars.GetLength(0); i++)
        {
			bool charIsValid = false;

			for (int j = 0; j < charactersRanges.Count; j++)
			{
				if (inputTextChars[i] >= charactersRanges[j].startRange && inputTextChars[i] <= charactersRanges[j].endRange)
				{
					charIsValid = true;
					break;
				}
			}

			foreach (var item in validCharacters)
			{
				if (inputTextChars[i] == item)
				{
					charIsValid = true;
				}
			}

			if (charIsValid)
			{
				charIsValid = false;
			}
			else
			{
				invalidChars.Add(inputTextChars[i]);
			}
        }

		// More than three bad characters give a generic message; one to three are listed. For
		// example "#" and "@" produce the listing text followed by " #, @".
		if (invalidChars.Count > 3)
		{
			validationText = languageController.GetLocalizedString("NicknameValidation_InvalidCharacters");
		}
		else if (invalidChars.Count > 0)
		{
			string invalidCharsText = string.Empty;

			for (int i = 0; i < invalidChars.Count; i++)
			{
				if (i < invalidChars.Count - 1)
				{
					invalidCharsText += " " + invalidChars[i] + ",";
				}
				else
				{
					invalidCharsText += " " + invalidChars[i];
				}
			}

			validationText = languageController.GetLocalizedString("NicknameValidation_InvalidCharactersListing") + invalidCharsText;
		}

		return validationText;
	}

	private string CheckForSpaceOnBeginning(string inputText)
	{
		var inputTextChars = inputText.ToCharArray();
		string validationText = string.Empty;

		if (inputTextChars[0] == ' ')
		{
			validationText = languageController.GetLocalizedString("NicknameValidation_SpaceOnBeginning");
		}

		return validationText;
	}

	private string CheckForDoubleSpace(string inputText)
	{
		var inputTextChars = inputText.ToCharArray();
		string validationText = string.Empty;

		for (int i = 0; i < inputTextChars.GetLength(0); i++)
		{
			// The bounds test keeps a trailing single space from reading past the end.
			if (inputTextChars[i] == ' ' && i + 1 < inputTextChars.GetLength(0) && inputTextChars[i + 1] == ' ')
			{
				validationText = languageController.GetLocalizedString("NicknameValidation_DoubleSpace");
				break;
			}
		}

		return validationText;
	}

	private string CheckForMaximumLength(string inputText)
	{
		string validationText = string.Empty;

		if (inputText.Length > maximumLength)
		{
			validationText = languageController.GetLocalizedString("NicknameValidation_MaxLength_Part_1") + " " + maximumLength + 
				" " + languageController.GetLocalizedString("NicknameValidation_MaxLength_Part_2");
		}

		return validationText;
	}

	/// <summary>
	/// Only non-space characters count, so "a b c" has three and fails the minimum of four.
	/// </summary>
	private string CheckForMinimumLength(string inputText)
	{
		var inputTextChars = inputText.ToCharArray();
		string validationText = string.Empty;
		int enteredCharsCount = 0;

		for (int i = 0; i < inputTextChars.GetLength(0); i++)
		{
			if (inputTextChars[i] != ' ')
			{
				enteredCharsCount++;
			}
		}

		if (enteredCharsCount < 4)
		{
			validationText = languageController.GetLocalizedString("NicknameValidation_MinLength");
		}

		return validationText;
	}
}
