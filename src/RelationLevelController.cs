using Fungus;
using System.Collections.Generic;
using UnityEngine;

public class RelationLevelController : MonoBehaviour
{
    public GameController GameController;
    public GUIController GUIController;
    public Flowchart MainFlowchart;
    public List<RelationLevel> RelationLevels;

    public int RelationLevel = -1;
    private int lastCash;
    
	void Awake()
    {
        lastCash = GameController.TotalBalance;
        TestNewContent(false);
    }
    
	void Start()
    {
        lastCash = GameController.TotalBalance;
        TestNewContent(false);
    }
    
	void FixedUpdate()
    {
        if (lastCash != GameController.TotalBalance)
        {
            lastCash = GameController.TotalBalance;
            TestNewContent();
        }
    }

    /// <summary>
    /// Picks the highest level whose Range the balance has reached; ranges must be ascending. If
    /// the balance passes every Range the level is the last index.
    /// </summary>
    private void TestNewContent(bool canShow = true)
    {
        int i = 0;
        for (; i < RelationLevels.Count; i++)
        {
            // Balance below the first Range gives -1, so 0 is only reached once TotalBalance >=
            // RelationLevels[0].Range.
            if (GameController.TotalBalance < RelationLevels[i].Range)
            {
                i--;
                break;
            }
        }
        if (i == RelationLevels.Count)
        {
            i--;
        }
        // Passing false skips the level-up notice, so startup never announces the level.
        if (canShow && RelationLevel != i)
        {
            GUIController.UpdateRelationLevel(i);
        }
        RelationLevel = i;
        // The flowchart variable is written even when the level is unchanged.
        MainFlowchart.SetIntegerVariable("relationLevel", RelationLevel);
    }

    public int CurrentRelationsRange
    {
        get
        {
            if (RelationLevel >= 0)
            {
                if (RelationLevel < RelationLevels.Count)
                {
                    return RelationLevels[RelationLevel].Range;
                }
                else
                {
                    return RelationLevels[RelationLevels.Count - 1].Range;
                }
            }
            else
            {
                return 0;
            }
        }
    }
    
    public int NextRelationsRange
    {
        get
        {
            // At the last level there is no next one, so its own Range is reused; at -1 this reads
            // index 0.
            if (RelationLevel == RelationLevels.Count - 1)
            {
                return RelationLevels[RelationLevel].Range;
            }
            return RelationLevels[RelationLevel + 1].Range;
        }
    }
}
