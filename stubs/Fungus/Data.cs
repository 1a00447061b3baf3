// Stand-in for Fungus's variable data, Localization and the music manager.
using System;
using UnityEngine;

namespace Fungus
{
    /// <summary>An integer set in the scene, or read from a flowchart's integer variable by key.</summary>
    [Serializable]
    public struct IntegerData
    {
        public int integerVal;
        public Flowchart flowchart;
        public string variableKey;

        public IntegerData(int v)
        {
            integerVal = v;
            flowchart = null;
            variableKey = null;
        }

        public IntegerData(Flowchart flowchart, string variableKey)
        {
            integerVal = 0;
            this.flowchart = flowchart;
            this.variableKey = variableKey;
        }

        public int Value { get { return flowchart != null ? flowchart.GetIntegerVariable(variableKey) : integerVal; } }
    }

    [Serializable]
    public struct TransformData
    {
        public Transform transformVal;

        public TransformData(Transform v) { transformVal = v; }

        public Transform Value { get { return transformVal; } }
    }

    [Serializable]
    public struct Vector3Data
    {
        public Vector3 vector3Val;

        public Vector3Data(Vector3 v) { vector3Val = v; }

        public Vector3 Value { get { return vector3Val; } }
    }

    public class Localization : MonoBehaviour
    {
        public string ActiveLanguage { get; private set; }

        public void SetActiveLanguage(string languageCode, bool forceUpdateSceneText = false)
        {
            // Only stores the code; Fungus also applies that language's translations to the scene.
            ActiveLanguage = languageCode;
        }
    }

    public class MusicManager
    {
        public float Volume { get; private set; } = 1;

        public void SetAudioVolume(float volume, float duration, Action onComplete)
        {
            // The volume is set at once, duration is ignored and onComplete is called at once;
            // Fungus fades the volume over duration and calls onComplete afterwards.
            Volume = volume;
            if (onComplete != null)
                onComplete();
        }
    }

    public class FungusManager
    {
        static FungusManager instance;

        public static FungusManager Instance { get { return instance ?? (instance = new FungusManager()); } }

        public MusicManager MusicManager { get; } = new MusicManager();
    }
}

namespace Fungus
{
    /// <summary>Sets a game object active or inactive, as a block's step.</summary>
    public class SetActive : Command
    {
        public GameObject targetGameObject;
        public bool activeState;

        public override void OnEnter()
        {
            targetGameObject.SetActive(activeState);
            Continue();
        }
    }
}
