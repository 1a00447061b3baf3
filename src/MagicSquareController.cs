/*
 * Builds a grid of 99 cards once, then on each enable deals them random symbols from the
 * space-separated Symbols list. Every card that isMagic accepts gets one shared symbol, which is
 * also written to the flowchart's "focus" variable.
 */
using Fungus;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MagicSquareCard : MonoBehaviour {
    public Text Symbol;
    public Text Number;
}

public class MagicSquareController : MonoBehaviour {
    public Flowchart FocusFlowchart;
    public RectTransform CardsContainer;
    public MagicSquareCard CardPrefab;
    public string Symbols;
    private string[] symbols;
    private List<MagicSquareCard> cards;

    private void Awake()
    {
        // Symbols needs at least one entry; the sort and Take(8) in OnEnable keep up to eight of
        // them.
        this.symbols = Symbols.Split(' ');
        cards = new List<MagicSquareCard>();
        // The cards are created once and reused, so OnEnable only rewrites their texts and colors.
        for (int i = 0; i < 99; i++)
        {
            MagicSquareCard newCard = Instantiate(CardPrefab, this.CardsContainer, false);
            this.cards.Add(newCard);
        }
    }

    private void OnEnable()
    {
        // Sorting by random keys from 0 to 9 gives a loose shuffle; if there are fewer than eight
        // symbols, all of them are kept.
        string[] chosenSymbols = symbols.OrderBy(x => Random.Range(0, 10)).Take(8).ToArray();
        string magicSymbol = chosenSymbols[Random.Range(0, chosenSymbols.Length)];
        FocusFlowchart.SetStringVariable("focus", magicSymbol);

        for (int i = 0; i < this.cards.Count; i++)
        {
            MagicSquareCard c = this.cards[i];
            string symbol = chosenSymbols[Random.Range(0, chosenSymbols.Length)];
            // Cards 9, 18, …, 81 always get the magic symbol, and any other card may also draw it
            // by chance.
            if (isMagic(i + 1))
            {
                symbol = magicSymbol;
            }
            c.Number.text = (i + 1) + string.Empty;
            c.Symbol.text = symbol;
            // Each channel falls between 0.85 and 1, which gives a light tint.
            c.Symbol.color = new Color(Random.Range(0.85f, 1f), Random.Range(0.85f, 1f), Random.Range(0.85f, 1f));
        }
    }

    private bool isMagic(int n)
    {
        switch (n)
        {
            case 9:
            case 18:
            case 27:
            case 36:
            case 45:
            case 54:
            case 63:
            case 72:
            case 81:
                return true;
            default:
                return false;
        }
    }
}
