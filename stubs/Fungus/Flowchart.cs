// Stand-in for Fungus flowcharts: variables by key and named blocks of commands run in order.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        public Dictionary<string, int> IntegerVariables = new Dictionary<string, int>();
        public Dictionary<string, string> StringVariables = new Dictionary<string, string>();

        public int GetIntegerVariable(string key)
        {
            int v;
            return IntegerVariables.TryGetValue(key, out v) ? v : 0;
        }

        public void SetIntegerVariable(string key, int value)
        {
            IntegerVariables[key] = value;
        }

        public string GetStringVariable(string key)
        {
            string v;
            return StringVariables.TryGetValue(key, out v) ? v : string.Empty;
        }

        public void SetStringVariable(string key, string value)
        {
            StringVariables[key] = value;
        }

        /// <summary>Runs the named block's commands in order; an unknown block is logged as an error.</summary>
        public bool ExecuteBlock(string blockName)
        {
            // Blocks run in a coroutine of the flowchart's, which an inactive object cannot start.
            if (!isActiveAndEnabled)
            {
                Debug.LogError(name + ": the flowchart is inactive, block " + blockName + " cannot run");
                return false;
            }
            foreach (var block in GetComponents<Block>())
            {
                if (block.BlockName == blockName)
                {
                    Debug.Log(name + ": " + blockName);
                    // The commands run synchronously from here, because each Continue calls Next
                    // directly, so a block whose commands all continue at once has finished before
                    // this returns true, which is not so in Fungus.
                    block.Execute();
                    return true;
                }
            }
            Debug.LogError(name + ": no block named " + blockName);
            return false;
        }
    }

    public class Block : MonoBehaviour
    {
        public string BlockName;
        public List<Command> CommandList = new List<Command>();

        internal void Execute()
        {
            Next(0);
        }

        internal void Next(int index)
        {
            if (index >= CommandList.Count)
                return;
            var command = CommandList[index];
            command.ParentBlock = this;
            command.CommandIndex = index;
            command.OnEnter();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CommandInfoAttribute : Attribute
    {
        public CommandInfoAttribute(string category, string commandName, string helpText)
        {
        }
    }

    public abstract class Command : MonoBehaviour
    {
        [NonSerialized] public Block ParentBlock;
        [NonSerialized] public int CommandIndex;

        public virtual void OnEnter()
        {
            Continue();
        }

        public void Continue()
        {
            ParentBlock.Next(CommandIndex + 1);
        }

        public virtual string GetSummary()
        {
            return string.Empty;
        }

        public virtual Color GetButtonColor()
        {
            return Color.white;
        }
    }
}
