/*
 * Fungus command that instantly moves a target transform, then continues the block. The
 * destination is another transform's position, or a fixed vector when no destination transform is
 * set, in world or parent-local coordinates. GetSummary and GetButtonColor decide how the command
 * appears in the Fungus editor.
 */
using UnityEngine;

namespace Fungus
{
    [CommandInfo("Scripting", 
                 "Position To", 
                 "Moves a game object to a specified position momentally. The position can be defined by a transform in another object (using To Transform) " +
                 "or by setting an absolute position (using To Position, if To Transform is set to None).")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class PositionTo : Command
    {
        [Tooltip("Reference to game object to enable / disable")]
        [SerializeField] protected TransformData _targetTransform;
        [Tooltip("Target transform that the GameObject will move to")]
        [SerializeField] protected TransformData _toTransform;
        [Tooltip("Target world position that the GameObject will move to, if no From Transform is set")]
        [SerializeField] protected Vector3Data _toPosition;
        [Tooltip("Whether to animate in world space or relative to the parent. False by default.")]
        [SerializeField] protected bool isLocal = false;

        public override void OnEnter()
        {
            // With no target nothing moves, but the block still continues.
            if (_targetTransform.Value != null)
            { 
                // In local mode the other transform's localPosition is copied as is. That value is
                // relative to that transform's own parent, so both objects land on the same spot
                // only when they share a parent space.
                if (isLocal)
                {
                    if (_toTransform.Value == null)
                        _targetTransform.Value.localPosition = _toPosition.Value;
                    else 
                        _targetTransform.Value.localPosition = _toTransform.Value.localPosition;
                }
                else
                {
                    if (_toTransform.Value == null)
                        _targetTransform.Value.position = _toPosition.Value;
                    else 
                        _targetTransform.Value.position = _toTransform.Value.position;
                }
            }

            Continue();
        }

        public override string GetSummary()
        {
            if (_targetTransform.Value == null)
            {
                return "Error: No game object selected";
            }

            // Mirrors OnEnter: a set To Transform takes precedence over To Position.
            if (_toTransform.Value == null)
                    return _targetTransform.Value.name + " to " + _toPosition.Value;

            return _targetTransform.Value.name + " to " + _toTransform.Value.name;
        }

        public override Color GetButtonColor()
        {
            return new Color32(235, 191, 217, 255);
        }
    }
}
