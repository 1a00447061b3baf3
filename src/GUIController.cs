/*
 * Drives the HUD. It animates a displayed balance toward GameController's current balance and
 * spawns floating +/- money labels. It shows the relation-level fill and number, and cycles and
 * persists a sound step that sets the Fungus music volume. It shows the buy button and
 * relation-level updates by running blocks of a GUI flowchart. The displayed balance starts moving
 * only after GameController.CHANGE_BALANCE_COOLDOWN, the same constant that times MoneyText's
 * label flight.
 */
using System;
using System.Collections;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Все что касается UI
/// </summary>
public class GUIController : MonoBehaviour
{
    public GameController GameController;
    public RelationLevelController RelationLevelController;

    public Flowchart FlowchartGUI;          // Ссылка на флоучарт GUI
    public RectTransform MoneyParent;       // куда пихать монетки
    public GameObject MoneySpawner;         // откуда накатывают монетки
    public MoneyText MoneyPrefab;           // префаб монетки

    public Image RelationsLevel;            // картинка с уровнем отношений
    public Text RelationsLevelText;         // подпись с уровнем отношений
    public Text BalanceText;                // Подпись количества денег
    public Image SoundImage;                // Картинка - звука
    public Button ByButton;                 // Кнопка "Купить"

    public Sprite[] SoundLevels;            // 3 состояния звука - нет, 50%, 100%
    public GameObject NewContentWindow;

    /// <summary>
    /// Balance as currently shown. It starts at 0, so after loading the counter climbs to the real
    /// balance.
    /// </summary>
    private float visibleBalance;
    /// <summary>
    /// hasCoroutine marks a delay that is pending or done; canChange turns true once the delay has
    /// elapsed, letting the counter move.
    /// </summary>
    private bool hasCoroutine;
    private bool canChange;
    /// <summary>
    /// Index into SoundLevels and also the saved volume step.
    /// </summary>
    private int volume;

    private static Action vu;

    private void Awake()
    {
        // Defaults to the loudest step, SoundLevels.Length - 1.
        volume = SavedPrefs.GetInt("volume", SoundLevels.Length - 1);
        SetVolume(volume);
    }



    /// <summary>
    /// Спавн +- денег
    /// </summary>
    public void SpawnMoney(int delta)
    {
        var pos = MoneySpawner.transform.position;

        bool green = true;
        string text = "+" + delta;

        // Negative deltas already carry a minus sign, so only the others get '+'. Zero shows as
        // '+0' in green.
        if (delta < 0)
        {
            green = false;
            text = string.Empty + delta;
        }


        MoneyText money = Instantiate(MoneyPrefab);

        money.Init(MoneyParent, pos, text, green);
    }

    /// <summary>
    /// Динамическое обновление баланса
    /// </summary>
    void FixedUpdate()
    {
        float speed = 0;

        // Speed grows with the gap. E.g. a gap of 150 picks 50, which moves 50 * fixedDeltaTime *
        // 4 per step, i.e. 200 per second.
        if (visibleBalance < GameController.CurrentBalance)
        {
            speed = 1;
            
            if (visibleBalance + 10 < GameController.CurrentBalance)
            {
                speed = 5;

                if (visibleBalance + 50 < GameController.CurrentBalance)
                {
                    speed = 10;

                    if (visibleBalance + 100 < GameController.CurrentBalance)
                    {
                        speed = 50;

                        if (visibleBalance + 200 < GameController.CurrentBalance)
                        {
                            speed = 100;

                            if (visibleBalance + 600 < GameController.CurrentBalance)
                            {
                                speed = 200;

                                if (visibleBalance + 1000 < GameController.CurrentBalance)
                                {
                                    speed = 500;

                                    if (visibleBalance + 2000 < GameController.CurrentBalance)
                                    {
                                        speed = 1000;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (visibleBalance > GameController.CurrentBalance)
        {
            // Decreases use a shorter, slower ladder that tops out at -50.
            speed = -1;
            if (visibleBalance > GameController.CurrentBalance + 10)
            {
                speed = -5;

                if (visibleBalance > GameController.CurrentBalance + 100)
                {
                    speed = -10;

                    if (visibleBalance > GameController.CurrentBalance + 200)
                    {
                        speed = -50;
                    }
                }
            }
        }

        // A nonzero gap starts one delay coroutine, and movement waits until that coroutine sets
        // canChange.
        if (speed != 0 && !hasCoroutine)
        {
            hasCoroutine = true;
            StartCoroutine(changeBalance(GameController.CHANGE_BALANCE_COOLDOWN));
        }
        else if (speed == 0 && canChange)
        {
            hasCoroutine = false;
            canChange = false;
        }

        if (canChange)
        {
            visibleBalance += speed * Time.fixedDeltaTime * 4;

            // Snaps once within 2, so the counter ends exactly on the integer balance.
            if (Mathf.Abs(visibleBalance - GameController.CurrentBalance) < 2)
                visibleBalance = GameController.CurrentBalance;
        }
    }

    /// <summary>
    /// Корутнар для задержки обновления баланса
    /// </summary>
    IEnumerator changeBalance(float delay)
    {
        hasCoroutine = true;

        yield return new WaitForSeconds(delay);

        canChange = true;
    }

    /// <summary>
    /// обработать нажатие на кнопку "Звук"
    /// </summary>
    public void OnChagneVolune()
    {
        volume++;
        // Cycles 0, 1, …, last, 0; with three sprites these are none, 50% and 100%.
        if (volume >= SoundLevels.Length)
            volume = 0;
        SavedPrefs.SetInt("volume", volume);
        SetVolume(volume);
    }

    /// <summary>
    /// Установить громкость
    /// </summary>
    private void SetVolume(int volume)
    {
        SoundImage.sprite = SoundLevels[volume];
        var musicManager = Fungus.FungusManager.Instance.MusicManager;
        // 1f forces float division. With three levels, step 1 gives 1/2 = 0.5. The volume change
        // takes 0.5 s.
        float adjustedVolume = 1f * volume / (SoundLevels.Length-1);
        musicManager.SetAudioVolume(adjustedVolume, .5f, () =>
        {

        });
    }

    /// <summary>
    /// обновление интрефейса
    /// </summary>
    private void OnGUI()
    {
        // Shows the displayed balance truncated to a whole number.
        BalanceText.text = (int)visibleBalance + "  ";

        // Fraction of total earnings between the current and the next relation threshold. E.g. a
        // total of 150 between 100 and 200 gives 50f/100 = 0.5.
        var percent = (float)(GameController.TotalBalance - RelationLevelController.CurrentRelationsRange) / (RelationLevelController.NextRelationsRange - RelationLevelController.CurrentRelationsRange);
        RelationsLevel.fillAmount = percent;
        RelationsLevelText.text = RelationLevelController.RelationLevel + string.Empty;
    }

    /// <summary>
    /// Показать кнопку "обрать"
    /// </summary>
    public void ShowByButton(int price, bool enabled)
    {
        //Важно! меняет значения флоучарта в зависимоти от нажатий
        //связано с этим: https://answers.unity.com/questions/1458484/flowchart-block-not-trigger.html
        //Можно как нибудь обойти эту ошибку если нет возможности обновить Fungus до 3.7+

        FlowchartGUI.SetIntegerVariable("price", price);
        // The button is activated even when not interactable, so it can show a price without being
        // pressable.
        ByButton.interactable = enabled;
        // The block reads the "price" variable set just above, so the variable must be set first.
        ExecuteGUIBlock("ByButton");
        ByButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// скрыть кнопку "обрать"
    /// </summary>
    public void HideByButton()
    {
        ByButton.gameObject.SetActive(false);
    }

    public void UpdateRelationLevel(int i)
    {
        //Важно! меняет значения флоучарта в зависимоти от нажатий
        //связано с этим: https://answers.unity.com/questions/1458484/flowchart-block-not-trigger.html
        //Можно как нибудь обойти эту ошибку если нет возможности обновить Fungus до 3.7+

        FlowchartGUI.SetIntegerVariable("relationLevel", i);
        ExecuteGUIBlock("UpdateRelationsLevel");
        NewContentWindow.gameObject.SetActive(true);
    }

    public void ExecuteGUIBlock(string title)
    {
        // The GUI flowchart stays inactive between calls; it is switched on only for the duration
        // of ExecuteBlock.
        FlowchartGUI.gameObject.SetActive(true);
        FlowchartGUI.ExecuteBlock(title);
        FlowchartGUI.gameObject.SetActive(false);
    }
}
