/*
 * Controls one anchor point. It tracks whether the anchor is spinning, plays the spin and docking
 * sounds when that state changes, and switches the attached Spine skeleton between looping "move"
 * and "idle" animations. prevAnchor and nextAnchor are the links of the chain that AnchorCreation
 * builds. ActiveAnchor clears those links when the anchor is placed again, while DeactiveAnchor
 * only resets the spin flag.
 */
using UnityEngine;
using Spine.Unity;
public class Anchor : MonoBehaviour
{
    private Transform mCachedTransform;

    public Transform CachedTransform
    {
        get
        {
            if (mCachedTransform == null)
            {
                mCachedTransform = transform; // get component의 최적화 버전
            }
            return mCachedTransform;
        }
    }

    bool rotate;
    public SkeletonAnimation anchorObj;
    public Anchor prevAnchor;
    public Anchor nextAnchor;

    public void StartRotate(float rotateDir)
    {
        // Repeated calls while already spinning do nothing, so the spin sound and the "move"
        // animation start once per rotation.
        if (rotate)
        {
            return;
        }
        rotate = true;
        SoundManager.instance.PlaySound(SoundManager.SoundType.SFX, SoundManager.SFXName.docking_spin.ToString());

        if (anchorObj != null)
        {
            anchorObj.state.SetAnimation(0, "move", true);
        }
    }

    public void StopRotate()
    {
        // Only a spinning anchor plays the docking sound, so a StopRotate after ActiveAnchor, or a
        // second StopRotate, stays silent.
        if (!rotate)
        {
            return;
        }

        SoundManager.instance.PlaySound(SoundManager.SoundType.SFX, SoundManager.SFXName.docking_start.ToString());
        rotate = false;

        if (anchorObj != null)
        {
            anchorObj.state.SetAnimation(0, "idle", true);
        }
    }

    public void ActiveAnchor()
    {
        rotate = false;

        prevAnchor = null;
        nextAnchor = null;

        if (anchorObj != null)
        {
            anchorObj.state.SetAnimation(0, "idle", true);
        }
    }

    public void DeactiveAnchor()
    {
        rotate = false;
    }
}
