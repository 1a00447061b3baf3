/*
 * Represents one Sudoku cell: its index, its value and whether it is a given. It tints its
 * background for the selected, marked (same row or column as the selection) and resting states;
 * the resting colour differs between givens and player cells.
 */
using UnityEngine;
using UnityEngine.UI;

public class SudokuButton : MonoBehaviour {

    public Color normalColor;
    public Color userColor;
    public Color markColor;
    public Color selectedColor;

    public int Id;
    public int Num;
    public bool Static;
    public Image Bg;
    public Text Field;
    public Button Button;

    public void Select() {
        Bg.color = selectedColor;
    }

    public void Mark() {
        Bg.color = markColor;
    }

    public void UnMark() {
        if (Static) {
            Bg.color = normalColor;
        } else {
            Bg.color = userColor;
        }
    }

    /// <summary>
    /// A value of 0 means empty and is shown as blank text.
    /// </summary>
    public void SetNum(int num) {
        Num = num;
        if (num != 0) {
            Field.text = num + string.Empty;
        } else {
            Field.text = string.Empty;
        }
    }
}
