/*
 * Runs a timed pairs game. Restart deals each chosen sprite onto two cards, previews the whole
 * field, then hides it and starts the clock. Each click goes through TestClick, which turns up a
 * first card, or compares a second card with it and removes a matched pair by deactivating both.
 * TestEnd runs after every click and on every physics tick; it ends the game when the clock passes
 * partTime or every card is gone, and End then sets the reward and runs the Win or Lose block. A
 * card left face up alone flips back after SELECT_TIME seconds.
 */
using Fungus;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MemoryGameController : MonoBehaviour {
    public Flowchart GameFlowchart;
    public RelationLevelController RelationsController;
    public Sprite[] Sprites;
    public MemoryGameCard[] GameField;
    public Text Timer;
    public string Win;
    public string Lose;
    public string Surrendered;

    private bool gameStarted;
    private float time;
    /// <summary>
    /// This is the time limit in seconds; time counts up from 0 toward it.
    /// </summary>
    private float partTime = 60; // секунд
    private float SELECT_TIME = 3;
    private Player winner = Player.None;
    private MemoryGameCard selected;
    private float selectedTimer;

    void Start ()
    {
	    for (int i = 0; i < GameField.Length; i++)
        {
            // Copying the index gives each listener its own value, because a for-loop variable is
            // shared by every closure that captures it.
            int j = i;
            GameField[i].Button.onClick.AddListener(() => {
                OnCardClick(j);
            });
        }
    }

    void FixedUpdate()
    {
        if (this.gameStarted)
        {
            time += Time.fixedDeltaTime;
            if (this.selectedTimer > 0)
            {
                this.selectedTimer -= Time.fixedDeltaTime;
                if (this.selectedTimer <= 0)
                {
                    if (this.selected != null)
                    {
                        this.selected.Hide();
                    }
                    this.selected = null;
                    this.selectedTimer = 0;
                }
            }
            // This starts on every tick but returns at once until the game has ended, and clearing
            // gameStarted there stops further starts.
            this.StartCoroutine(TestEnd());
        }
    }

    private void OnGUI()
    {
        if (partTime - time > 0)
        {
            Timer.text = (int)(partTime - time) + string.Empty;
        }
        else
        {
            Timer.text = "0";
        }
    }

    void OnEnable()
    {
        StartCoroutine(Restart());
    }

    public void OnCardClick(int field)
    {
        if (gameStarted)
        {
            StartCoroutine(TestClick(field));
        }
    }

    IEnumerator TestClick(int field)
    {
        // The first card is captured before the 0.1 s wait below, so the comparison uses the card
        // that was selected when this click came in.
        MemoryGameCard firstCard = this.selected;
        MemoryGameCard tapped = GameField[field];
        if (this.selected == null)
        {
            this.selected = GameField[field];
            this.selected.Show();
            this.selectedTimer = this.SELECT_TIME;
        }
        else
        {
            tapped.Show();
            
            yield return new WaitForSeconds(0.1f);
            // Tapping the selected card again is not a match; a match needs two different cards
            // with the same sprite.
            if (firstCard != tapped && firstCard.Image.sprite == tapped.Image.sprite)
            {
                firstCard.gameObject.SetActive(false);
                tapped.gameObject.SetActive(false);
                this.selected = null;
                this.selectedTimer = 0;
            }
            else
            {
                tapped.Hide();
                firstCard.Hide();
                this.selected = null;
            }
        }
        this.StartCoroutine(TestEnd());
    }

    IEnumerator TestEnd()
    {
        if (time > partTime)
        {
            this.winner = Player.AI;
        }
        else
        {
            int clearedCards = 0;
            for (int i = 0; i < GameField.Length; i++)
            {
                // Removed pairs are inactive, so counting inactive cards shows whether the whole
                // field is cleared.
                if (!GameField[i].gameObject.activeSelf)
                {
                    clearedCards++;
                }
            }
            if (clearedCards == GameField.Length)
            {
                this.winner = Player.Human;
            }
            else
            {
                yield break;
            }
        }
        gameStarted = false;
        yield return new WaitForSeconds(0.5f);
        End();
    }

    private void End()
    {
        gameStarted = false;
        string winStr = Win;

        if (this.winner == Player.Human)
        {
            // A win pays 35, plus whole seconds left, plus RelationLevel / 1.2: finishing at 42.7
            // s of 60 at level 6 gives 35 + 17 + 5 = 57.
            GameFlowchart.SetIntegerVariable("gameReward", 35 + (int)(partTime - time > 0 ? partTime - time : 0) + (int)(RelationsController.RelationLevel / 1.2f));
            winStr = Win;
        }
        else if (this.winner == Player.AI)
        {
            // Every other outcome pays 10 plus half the relation level, truncated.
            GameFlowchart.SetIntegerVariable("gameReward", 10 + (int)(RelationsController.RelationLevel / 2f));
            winStr = Lose;
        }
        else
        {
            GameFlowchart.SetIntegerVariable("gameReward", 10 + (int)(RelationsController.RelationLevel / 2f));
        }
        GameFlowchart.ExecuteBlock(winStr);
        this.Close(true);
    }

    IEnumerator Restart()
    {
        this.winner = Player.None;
        time = 0;
        this.gameStarted = false;
        this.selected = null;
        this.selectedTimer = 0;
        
        List<Sprite> allImages = new List<Sprite>();
        List<Sprite> selected = new List<Sprite>();

        allImages.AddRange(this.Sprites);
        // Sprites needs at least GameField.Length / 2 entries, and each draw removes one, so the
        // chosen sprites are distinct; 12 cards take 6 sprites.
        for (int i = 0; i < GameField.Length / 2; i++)
        {
            int rnd = Random.Range(0, allImages.Count);
            Sprite s = allImages[rnd];
            allImages.Remove(s);
            selected.Add(s);
        }

        allImages.Clear();
        allImages.AddRange(selected);
        // Adding the list twice puts each chosen sprite on exactly two cards.
        allImages.AddRange(selected);
        // Random sort keys spread the pairs across the field.
        var randomImages = allImages.OrderBy(x => Random.Range(0, allImages.Count));

        int shuf = 0;
        foreach (Sprite s in randomImages)
        {
            GameField[shuf].Image.sprite = s;
            GameField[shuf].gameObject.SetActive(true);
            GameField[shuf].Hide();
            shuf++;
        }
        // In the preview, cards turn up one by one, stay up for 4 s, then turn down before play
        // starts.
        for (int i = 0; i < GameField.Length; i++)
        {
            GameField[i].Show();
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(4.0f);
        for (int i = 0; i < GameField.Length; i++)
        {
            GameField[i].Hide();
            yield return new WaitForSeconds(0.05f);
        }
        this.gameStarted = true;
    }

    public void Close(bool hasWinner)
    {
        if (!hasWinner)
        {
            GameFlowchart.SetIntegerVariable("gameReward", -5);
            GameFlowchart.ExecuteBlock(Surrendered);
        }
        this.gameObject.SetActive(false);
    }
}
