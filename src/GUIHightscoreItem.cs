/*
 * Fills one highscore row with its rank, name and score. When a Facebook id is given, it also
 * loads that user's 100 by 100 profile picture from the Graph API.
 */
using UnityEngine;

public class GUIHightscoreItem : MonoBehaviour {
    [SerializeField]
    private BitmapText _txtNum;
    [SerializeField]
    private BitmapText _txtName;
    [SerializeField]
    private BitmapText _txtScore;
    [SerializeField]
    private RemoteImage _photo;



    public void Setup(int __num, string __uid, int __score, string __name) {
        _txtNum.text = __num.ToString();
        _txtName.text = __name.ToString();
        _txtScore.text = __score.ToString();

        if (__uid != string.Empty)    
            _photo.LoadImage("https://graph.facebook.com/" + __uid.ToString() + "/picture?width=100&height=100");
    }
}
