/*
 * Feeds a list of IK goals to an Animator on every IK pass. Each goal pulls a limb toward a target
 * position and/or rotation at a given weight. The Add methods append entries and re-enable the
 * component, and the IKData they return is the handle that RemoveIKGoal takes. Removing the last
 * entry, or an IK pass that finds the list empty, disables the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class IK_Controller : MonoBehaviour
{
    public Animator animator;
    [SerializeField] private List<IKData> activeData = new List<IKData>();

    void OnAnimatorIK(int layerIndex)
    {
        // An empty list switches the component off until one of the Add methods switches it back
        // on.
        if(activeData.Count == 0)
        {
            this.enabled = false;
            return;
        }


        for (int i = 0; i < activeData.Count; i++)
        {
            IKData data = activeData[i];
            // Position and rotation are applied independently at the same weight, and a null
            // Transform skips that channel.
            if (data.targetPos != null)
            {
                animator.SetIKPositionWeight(data.goal, data.weight);
                animator.SetIKPosition(data.goal, data.targetPos.position);
            }

            if (data.targetRotation != null)
            {
                animator.SetIKRotationWeight(data.goal, data.weight);
                animator.SetIKRotation(data.goal, data.targetRotation.rotation);
            }
        }
    }

    /// <summary>
    /// Return the data created if we need to remove later
    /// </summary>
    public IKData AddIKGoal(AvatarIKGoal goal, Transform targetPos, Transform targetRotation, float weight)
    {
        // Always appends, so two entries for one goal can coexist. When they do, the later entry's
        // values are set last and win.
        IKData data = new IKData(goal, targetPos, targetRotation, weight);

        activeData.Add(data);


        if (!this.enabled)
            this.enabled = true;

        return data;
    }

    /// <summary>
    /// Return the data created if we need to remove later
    /// </summary>
    public IKData AddIKGoalUnique(AvatarIKGoal goal, Transform targetPos, Transform targetRotation, float weight)
    {
        // Reuses the first entry that has this goal, so this method never adds a second entry for
        // a goal that is already present.
        for (int i = 0; i < activeData.Count; i++)
        {
            if (activeData[i].goal == goal)
            {
                // Changed in place, so a handle kept from an earlier call still removes it.
                activeData[i].targetPos = targetPos;
                activeData[i].targetRotation = targetRotation;
                activeData[i].weight = weight;
                return activeData[i];
            }
        }

        IKData data = new IKData(goal, targetPos, targetRotation, weight);

        activeData.Add(data);


        if (!this.enabled)
            this.enabled = true;

        return data;
    }

    /// <summary>
    /// Return the data created if we need to remove later
    /// </summary>
    public IKData UpdateIKGoal(AvatarIKGoal goal, Transform targetPos, Transform targetRotation, float weight)
    {
        for (int i = 0; i < activeData.Count; i++)
        {
            if (activeData[i].goal == goal)
            {
                // Changed in place, so a handle kept from an earlier call still removes it.
                activeData[i].targetPos = targetPos;
                activeData[i].targetRotation = targetRotation;
                activeData[i].weight = weight;
                return activeData[i];
            }
        }
        // Unlike AddIKGoalUnique, an absent goal is not added: null is returned and the enabled
        // state is left unchanged.
        return null;
    }

    public void AddIKGoal(IKData new_data)
    {
        // Contains compares by reference because IKData does not override equality. Passing the
        // same handle again only re-enables the component.
        if (!activeData.Contains(new_data))
            activeData.Add(new_data);

        if (!this.enabled)
            this.enabled = true;
    }

    public void RemoveIKGoal(IKData data)
    {
        // Removing a handle that is not in the list does nothing. The component is disabled only
        // when the list ends up empty.
        activeData.Remove(data);

        if (activeData.Count == 0)
            this.enabled = false;
    }
}

[System.Serializable]
public class IKData
{
    public float weight;
    public AvatarIKGoal goal;
    public Transform targetPos;
    public Transform targetRotation;
    public IKData(AvatarIKGoal _goal, Transform _targetPos, Transform _targetRotation, float _weight)
    {
        weight = _weight;
        goal = _goal;
        targetPos = _targetPos;
        targetRotation = _targetRotation;
    }
}
