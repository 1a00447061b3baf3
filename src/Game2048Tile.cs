/*
 * UI tile that holds a value, its grid coordinates and a pending value. SetNum shows a value at
 * once, while NewNum can be set ahead of time and shown later by UpdateNum.
 */
using UnityEngine;
using UnityEngine.UI;

public class Game2048Tile : MonoBehaviour{
    public int Num;
    public int NewNum;
    public int X, Y;
    public RectTransform RectTransform;
    public Image Image;
    public Text Label;
    public Color StartColor, TargetColor;

    public void SetNum(int num)
    {
        NewNum = num;
        UpdateNum();
    }

    public void UpdateNum()
    {
        Num = NewNum;
        Label.text = Num + string.Empty;
        // The colour runs from StartColor toward TargetColor as the value grows up to 2048.
        Image.color = Color.Lerp (StartColor, TargetColor, Num / 2048f	);
    }

    public override string ToString()
    {
        // Gives text such as "1:2 - 4(8)": X, Y, the current value and the pending value.
        return X + ":" + Y + " - " + Num + "(" + NewNum + ")";
    }
}
