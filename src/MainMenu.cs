using UnityEngine;

/// <summary>
/// The level "MainMenu": play starts the game level from its first stage; highscore opens the list,
/// whose exit shows the menu again.
/// </summary>
public class MainMenu : SingletonMonoBehaviour<MainMenu>
{
	public string gameLevel = "Game";

	[SerializeField] private GameObject _content;
	[SerializeField] private InputButton _btnPlay;
	[SerializeField] private InputButton _btnHighscore;

	private void Start()
	{
		Time.timeScale = 1;
		_btnPlay.SetHandler(OnPlay);
		_btnHighscore.SetHandler(OnHighscore);
	}

	public void Show(bool __show)
	{
		_content.SetActive(__show);
	}

	private void OnPlay()
	{
		GameManager.startGameStage = 0;
		LevelLoader.Load(gameLevel);
	}

	private void OnHighscore()
	{
		Show(false);
		DialogHigscore.Create(() => Show(true));
	}
}
