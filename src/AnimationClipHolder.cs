/*
 * Maps clip types to animation clips from an inspector-filled array, built once in Awake, and
 * looks clips up by type for the exposed Animation component.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TypeToClip
{
    public AnimationClipType type;
    public AnimationClip clip;
}

public class AnimationClipHolder : MonoBehaviour
{
    public Animation animationThatPlaysTheClips;
    public TypeToClip[] typesToClips = new TypeToClip[0];

    protected Dictionary<AnimationClipType, AnimationClip> typesToAnimations = new Dictionary<AnimationClipType,AnimationClip>();

    void Awake()
    {
        for( int i = 0 ; i < typesToClips.Length; i++ )
        {
            TypeToClip item = typesToClips[i];
            // Entries typed None are skipped; a repeated type makes Dictionary.Add throw.
            if (item.type != AnimationClipType.None)
                typesToAnimations.Add(item.type, item.clip);
        }
    }
    public Animation animation
    {
        get
        {return 
            animationThatPlaysTheClips;
        }
    }

    /// <summary>
    /// An unknown type logs an error and falls back to the StandBy clip, or null if that is also
    /// absent.
    /// </summary>
    public AnimationClip GetClipByType( AnimationClipType type )
    {
        if (typesToAnimations.ContainsKey(type))
            return typesToAnimations[type];

        Debug.LogError("Animation type " + type + " not found");

        if (typesToAnimations.ContainsKey(AnimationClipType.StandBy))
            return typesToAnimations[AnimationClipType.StandBy];
        return null;
    }


}
