/*
 * Builds the highscore list from a backend query and lets the user toggle between all scores and
 * friends only. _buildId works as a generation counter. Each BuildList takes a new id before its
 * request, and Show(false) also advances it, so a response whose id is no longer current is
 * dropped. This keeps a slow earlier request from filling a list that was since cleared or
 * rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIHightscore : MonoBehaviour {
    [SerializeField]
    private SpriteList _list;
    [SerializeField]
    private GameObject _listItem;
    [SerializeField]
    private InputButton _btnExit;
    [SerializeField]
    private InputButton _btnOnlyFriends;
    [SerializeField]
    private GameObject _content;

    private int _buildId;



    // Use this for initialization
    void Start() {
        _btnExit.SetHandler(OnExit);
        _btnOnlyFriends.SetHandler(OnFriendsToogle);
    }

    private void OnFriendsToogle() {
        _list.Clear();
        StartCoroutine(BuildList());
    }


    public void Show(bool __show) {
        Debug.Log("Show: " + __show);
        _content.SetActive(__show);

        if (__show) {
            StartCoroutine(BuildList());
        } else {
            // Advancing the id invalidates any build still waiting on the backend.
            ++_buildId;
            _list.Clear();
        }
    }

    private IEnumerator BuildList() {
        int buildId = ++_buildId;
        ObjectContainer<BackendResult> container = new ObjectContainer<BackendResult>();

        // The friends button's down state selects the friends-only query.
        yield return Backend.Instance.GetHighScoreAsync(_btnOnlyFriends.down, container);

        if (buildId != _buildId) {
            yield break;
        }

        BackendResult result = container.content;


        if (result != null && result.success) {
            // The template is active only while copies are made from it, and it is switched off
            // again at the end even when the request fails.
            _listItem.SetActive(true);

            List<DictionaryReader> levelReaders = result.GetResultAsReaderList();

            for (int i = 0; i < levelReaders.Count; ++i) {
                DictionaryReader reader = levelReaders[i];

                Debug.Log(reader.GetInt("score", 0));

                GameObject go = _list.CreateInsertListItem(_listItem, null, -1, -1);
                GUIHightscoreItem item = go.GetComponent<GUIHightscoreItem>();
                // Rows with a score of zero or less are still inserted but are left without text.
                // The rank is the position in the backend's order, starting at 1.
                if (item != null && reader.GetInt("score", 0) > 0) {
                    item.Setup(i + 1, reader.GetString("id_facebook", string.Empty), reader.GetInt("score", 0), reader.GetString("name", "n/a"));
                }
            }
        }

        _listItem.SetActive(false);
    }

    private void OnExit() {
        SingletonMonoBehaviour<MainMenu>.Instance.Show(true);
        Show(false);
    }
}
