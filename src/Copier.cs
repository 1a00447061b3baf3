/*
 * Copies the named string and integer variables from the Original flowchart into Target. It does
 * this on Awake, Start and OnEnable and again every frame, so Target follows Original's latest
 * values.
 */
using UnityEngine;
using Fungus;

public class Copier : MonoBehaviour
{
    public Flowchart Original;
    public Flowchart Target;
    public string[] StringVars;
    public string[] IntVars;
    void Awake()
    {
        UpdateVars();
    }

    void Start()
    {
        UpdateVars();
    }

    void OnEnable()
    {
        UpdateVars();
    }

    void Update()
    {
        UpdateVars();
    }

    void UpdateVars()
    {
        foreach (var item in StringVars)
        {
            Target.SetStringVariable(item, Original.GetStringVariable(item));
        }

        foreach (var item in IntVars)
        {
            Target.SetIntegerVariable(item, Original.GetIntegerVariable(item));
        }
    }
}
