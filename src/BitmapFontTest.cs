/*
 * On Start, each of the three Test entries gets the shared isUpdate flag and binds its
 * InputButton, so a press puts that entry's text into its BitmapText.
 */
using System;
using ValneZo;
using UnityEngine;

public class BitmapTextTest : MonoBehaviour
{
	public Test shortWord;
	public Test mediumWord;
	public Test longWord;
	public bool isUpdate;

	public void Start()
	{
		shortWord.Initialize(isUpdate);
		mediumWord.Initialize(isUpdate);
		longWord.Initialize(isUpdate);
	}
}

[Serializable]
public class Test
{
	public InputButton button;
	public BitmapText bitmapText;
	public string text;

	public bool isUpdate { get; set; }

	public void Initialize(bool isUpdate)
	{
		this.isUpdate = isUpdate;
		button.SetHandler(OnPressButton);
	}

	private void OnPressButton()
	{
		// The buffer path rewrites the existing mesh in place, while the text setter rebuilds it
		// through Setup.
		if (isUpdate)
		{
			bitmapText.UpdateTextBuffer(text);
		}
		else
		{
			bitmapText.text = text;
		}
	}
}
