/*
 * Plays one clip on its AudioSource and runs the end action once, when a non-looping clip reaches
 * its length or StopSound is called without skipCallback.
 */
using UnityEngine;
using System.Collections;
using System;

public class SoundObject : MonoBehaviour
{
    public AudioSource audioSource;
    Action m_endAction;

    public bool PlaySound(AudioClip audioClip,Action endAction, float volum = 1, bool isLoop = false)
    {
        if (audioSource == null)
            return false;

        m_endAction = endAction;

        audioSource.clip = audioClip;
        audioSource.volume = volum;
        audioSource.loop = isLoop;
        audioSource.Play();
        // Clears a timer left by an earlier play so a reused object is not stopped early; looping
        // clips get no timer and run until StopSound.
        CancelInvoke();
        if (!isLoop)
        {
            Invoke("AutoStop", audioSource.clip.length);
        }

        return true;
    }

    void AutoStop()
    {
        StopSound();
    }

    IEnumerator AutoStopSound()
    {
        while (audioSource.isPlaying)
        {
            yield return new WaitForSeconds(audioSource.clip.length - audioSource.time);
        }

        StopSound();
    }

    public void StopSound(bool skipCallback = false)
    {
        audioSource.Stop();
        CancelInvoke();
        if (!skipCallback && m_endAction != null)
        {
            m_endAction();
            m_endAction = null;
        }
    }
}
