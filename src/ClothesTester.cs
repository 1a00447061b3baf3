/*
 * Test bench for assembling a character's clothes. UpdateClothes reads one PNG per body part from
 * the Clothes folder under the data path and gives each matching renderer the resulting sprite; a
 * part whose file is missing is left empty. The other public methods drive the character's
 * Animator for previewing. ChangeAnimation steps an Idle index that wraps between 0 and
 * MaxAnimations. Tentaklies toggles a Tentacle flag and parks Idle at -1 while that flag is on.
 * Tap raises Tapped for half a second.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс для проверки сборки одежды в игре. Грузит текстуры из папки Clothes
/// </summary>
public class ClothesTester : MonoBehaviour
{
    public Text Status;
    public Animator Character;
    public int MaxAnimations;

    public SpriteRenderer Body;
    public SpriteRenderer Breast;
    public SpriteRenderer Neck;
    public SpriteRenderer Left_shoulder;
    public SpriteRenderer Left_arm;
    public SpriteRenderer Left_hand;
    public SpriteRenderer Left_leg;
    public SpriteRenderer Right_shoulder;
    public SpriteRenderer Right_arm;
    public SpriteRenderer Right_hand;
    public SpriteRenderer Right_leg;
    public SpriteRenderer Back;

    /// <summary>
    /// Idle index last chosen by ChangeAnimation; Tentaklies writes it back when the Tentacle flag
    /// is turned off.
    /// </summary>
    private int currentAnimation;

    private void Start()
    {
        Status.text = "Файлы ожидаются в папке: " + Application.dataPath + "/Clothes/";
    }

    /// <summary>
    /// Загрузить одежду из текущих файлов
    /// </summary>
    public void UpdateClothes()
    {
        Body.sprite = LoadImage("Body.png");
        Breast.sprite = LoadImage("Breast.png");
        Neck.sprite = LoadImage("Neck.png");
        Left_shoulder.sprite = LoadImage("Left_shoulder.png");
        Left_arm.sprite = LoadImage("Left_arm.png");
        Left_hand.sprite = LoadImage("Left_hand.png");
        Left_leg.sprite = LoadImage("Left_leg.png");
        Right_shoulder.sprite = LoadImage("Right_shoulder.png");
        Right_arm.sprite = LoadImage("Right_arm.png");
        Right_hand.sprite = LoadImage("Right_hand.png");
        Right_leg.sprite = LoadImage("Right_leg.png");
        Back.sprite = LoadImage("Back.png");
    }

    /// <summary>
    /// загрузить изображение из папки Clothes
    /// </summary>
    /// <param name="title">имя файла</param>
    private Sprite LoadImage(string title)
    {
        var sourcePath = Application.dataPath + "/Clothes/" + title;
        if (File.Exists(sourcePath))
        {
            byte[] fileData = File.ReadAllBytes(sourcePath);
            // The 2048 size is only a starting size: LoadImage resizes the texture to the decoded
            // image, so the sprite rect below uses the loaded width and height.
            Texture2D tex2D = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
            tex2D.LoadImage(fileData);
            // Pivot at the centre, 100 pixels per world unit.
            Sprite sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f), 100.0f);
            return sprite;
        }

        // A missing file yields null, which clears that renderer's sprite instead of keeping the
        // previous one.
        return null;
    }

    /// <summary>
    /// Тестовый метод
    /// </summary>
    public void Tentaklies()
    {
        bool getState = Character.GetBool("Tentacle");
        Character.SetBool("Tentacle", !getState);
        // getState is the value before the toggle. Turning the flag on sets Idle to -1, and
        // turning it off restores the stored index.
        if (!getState)
            Character.SetInteger("Idle", -1);
        else
            Character.SetInteger("Idle", currentAnimation);
    }

    /// <summary>
    /// Тестовый метод
    /// </summary>
    public void Tap()
    {
        Character.SetBool("Tapped", true);
        // Invoke finds StopTap by name after 0.5 s, so renaming that method silently stops the
        // reset.
        Invoke("StopTap", 0.5f);
    }

    /// <summary>
    /// Тестовый метод
    /// </summary>
    private void StopTap()
    {
        Character.SetBool("Tapped", false);
    }

    /// <summary>
    /// Установить следующую анимацию
    /// </summary>
    /// <param name="n">+1/-1</param>
    public void ChangeAnimation(int n)
    {
        currentAnimation += n;
        // Wraps both ways over an inclusive range. With MaxAnimations 3, stepping -1 from 0 gives
        // 3, and +1 from 3 gives 0.
        if (currentAnimation < 0)
            currentAnimation = MaxAnimations;
        if (currentAnimation > MaxAnimations)
            currentAnimation = 0;

        Character.SetInteger("Idle", currentAnimation);
        // Re-enables the Animator in case StopAnimation switched it off.
        PlayAnimation();
    }

    /// <summary>
    /// Остановить анимацию
    /// </summary>
    public void StopAnimation()
    {
        Character.enabled = false;
    }
    /// <summary>
    /// запустить анимацию
    /// </summary>
    public void PlayAnimation()
    {
        Character.enabled = true;
    }
}
