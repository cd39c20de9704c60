/*
 * Drives one kitten. While it is alive, it picks a new random animation each time the current one
 * ends and sometimes plays a slice of a shared meow clip. OnHurt turns it into a ragdoll. The
 * slice tables and the alive count are static and shared by every kitten. The count thins out how
 * often any one kitten meows, so a group meows roughly as often as one kitten. Update picks
 * animations and cuts the clip at its slice end, while Meow and OnHurt start slices of their own
 * and set the same AudioIndex that Update uses for that cut.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class KittenController : MonoBehaviour
{
    private bool Dead;
    private AudioSource MeowSounds;
    private Animation anim;
    /// <summary>
    /// Slice of the clip now playing; Update stops the clip once its time passes AudioEndPoints at
    /// this index.
    /// </summary>
    private int AudioIndex;
    private int PreviousAnimation = 0;
    /// <summary>
    /// Start and end times, in seconds within the clip, of each of the AudioParts slices; static so
    /// all kittens share one copy.
    /// </summary>
    private static float[] AudioStartPoints;
    private static float[] AudioEndPoints;
    /// <summary>
    /// Kittens not yet hurt; recounted in Start and decremented once per kitten in OnHurt.
    /// </summary>
    private static int KittensAlive;
    private const int AudioParts = 10;

    // Start is called before the first frame update
    void Start()
    {
        Dead = false;
        PreviousAnimation = 0;

        MeowSounds = GetComponent<AudioSource>();
        // A zero sound setting disables the source entirely; otherwise the inspector volume is
        // scaled, e.g. 0.8 times a setting of 0.5 gives 0.4.
        if(Settings.SoundsVolume == 0)
        {
            MeowSounds.volume = Settings.SoundsVolume;
            MeowSounds.enabled = false;
        }
        else MeowSounds.volume *= Settings.SoundsVolume;

        anim = GetComponent<Animation>();

        // Only the first kitten to run Start fills the shared tables. Every kitten's Start recounts
        // KittensAlive from the objects tagged "Protected" in the new scene.
        if(AudioStartPoints == null)
        {
            AudioStartPoints = new float[AudioParts];
            AudioEndPoints = new float[AudioParts];
            AudioStartPoints[0] = 0f;
            AudioEndPoints[0] = 1.6f;
            AudioStartPoints[1] = 2f;
            AudioEndPoints[1] = 3.05f;
            AudioStartPoints[2] = 3.88f;
            AudioEndPoints[2] = 4.4f;
            AudioStartPoints[3] = 4.4f;
            AudioEndPoints[3] = 5.1f;
            AudioStartPoints[4] = 5.6f;
            AudioEndPoints[4] = 6.6f;
            AudioStartPoints[5] = 6.6f;
            AudioEndPoints[5] = 7.6f;
            AudioStartPoints[6] = 8.2f;
            AudioEndPoints[6] = 9.0f;
            AudioStartPoints[7] = 9.0f;
            AudioEndPoints[7] = 10.0f;
            AudioStartPoints[8] = 10.0f;
            AudioEndPoints[8] = 11.0f;
            AudioStartPoints[9] = 11.0f;
            AudioEndPoints[9] = 11.6f;
        }

        KittensAlive = GameObject.FindGameObjectsWithTag("Protected").Length;

    }
    void Update()
    {
        // A new animation is chosen only after the previous one finishes, and never after death,
        // since the ragdoll then moves the bones.
        if(!anim.isPlaying && !Dead)
        {
            int AnimationIndex;
            // Draws repeat until the pick differs from PreviousAnimation, so the same animation
            // never plays twice in a row.
            do
            {
                // After IdleSit (3) the pick is always Meow (2) when Main.TimeLeft is -1, and
                // otherwise Ithcing (1) or a thinned Meow.
                if (PreviousAnimation == 3)
                {
                    if (Main.TimeLeft == -1f)
                    {
                        AnimationIndex = 2;
                    }
                    else
                    {
                        AnimationIndex = Random.Range(1, 4);
                        // Range(2, KittensAlive + 2) keeps a meow with chance 1/KittensAlive; with
                        // 3 kittens it yields 2, 3 or 4 and only 2 keeps it.
                        if (AnimationIndex == 3 || (AnimationIndex == 2 && KittensAlive > 1 && Random.Range(2, KittensAlive + 2) != 2)) AnimationIndex = 1;
                    }
                }
                else
                {
                    if (Main.TimeLeft == -1f)
                    {
                        // When Main.TimeLeft is -1 only Idle (0) or Meow (2) can come out; after
                        // an Idle the loop runs until a meow passes the thinning test.
                        AnimationIndex = Random.Range(0, 4);
                        if (AnimationIndex != 2) AnimationIndex = 0;
                        else if (KittensAlive > 1 && Random.Range(2, KittensAlive + 2) != 2) AnimationIndex = 0;
                    }
                    else
                    {
                        // Six outcomes fold onto four: 4 becomes Idle and 5 IdleSit, doubling
                        // their weight; a thinned-out meow is redrawn among 0, 1 and 3.
                        AnimationIndex = Random.Range(0, 6);
                        if (AnimationIndex == 4) AnimationIndex = 0;
                        else if (AnimationIndex == 5) AnimationIndex = 3;
                        else if (AnimationIndex == 2 && KittensAlive > 1 && Random.Range(2, KittensAlive + 2) != 2)
                        {
                            AnimationIndex = Random.Range(0, 5);
                            if (AnimationIndex == 4) AnimationIndex = 0;
                            else if (AnimationIndex == 2) AnimationIndex = 3;
                        }
                    }
                }
            }
            while (AnimationIndex == PreviousAnimation);

            PreviousAnimation = AnimationIndex;
            switch (AnimationIndex)
            {
                case 0:
                    anim.Play("Idle");
                    break;
                case 1:
                    anim.Play("Ithcing");
                    break;
                case 2:
                    anim.Play("Meow");
                    // The sound starts at a random slice only if none is playing and Mainmenu.On
                    // is false; the animation plays either way.
                    if(!MeowSounds.isPlaying && !Mainmenu.On)
                    {
                        AudioIndex = Random.Range(0, AudioParts);
                        MeowSounds.time = AudioStartPoints[AudioIndex];
                        MeowSounds.Play();
                    }
                    break;
                case 3:
                    anim.Play("IdleSit");
                    break;
            }
        }

        // Runs every frame, even after death, so slices started by Meow or OnHurt are also cut at
        // their end time.
        if (MeowSounds.isPlaying && MeowSounds.time >= AudioEndPoints[AudioIndex])
        {
            MeowSounds.Stop();
        }
     
    }

    /// <summary>
    /// Makes one bone, found by its slash-separated path under this kitten, a non-kinematic physics
    /// body with its colliders on; a path that is not found is skipped.
    /// </summary>
    void SetupRigidbody(string theName)
    {
        Transform modelPart = this.transform.Find(theName);
        if (!modelPart) return;

        Rigidbody rigidbody = modelPart.GetComponent<Rigidbody>();
        rigidbody.isKinematic = false;
        rigidbody.maxAngularVelocity = 1.5f;
        rigidbody.maxDepenetrationVelocity = 1f;

        Collider[] colliders = modelPart.GetComponents<Collider>();
        foreach (Collider col in colliders)
            col.enabled = true;
    }

    /// <summary>
    /// Starts a random slice unless one is already playing; unlike Update it ignores Mainmenu.On.
    /// </summary>
    public void Meow()
    {
        if (MeowSounds.isPlaying) return;
        AudioIndex = Random.Range(0, AudioParts);
        MeowSounds.time = AudioStartPoints[AudioIndex];
        MeowSounds.Play();
    }

    /// <summary>
    /// Returns false if already dead, so a repeat hit does not decrement KittensAlive again; the
    /// first hit stops the animation and ragdolls the listed bones.
    /// </summary>
    public bool OnHurt()
    {
        if (Dead) return false;

        KittensAlive--;
        Dead = true;
        anim.Stop();
        SetupRigidbody("kittenRoot/Hips");
        SetupRigidbody("kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/Neck/Head");
        SetupRigidbody("kittenRoot/Hips/RightUpLeg");
        SetupRigidbody("kittenRoot/Hips/RightUpLeg/RightLeg/RightFoot/RightToeBase/RightFootIndex1");
        SetupRigidbody("kittenRoot/Hips/LeftUpLeg");
        SetupRigidbody("kittenRoot/Hips/LeftUpLeg/LeftLeg/LeftFoot/LeftToeBase/LeftFootIndex1");
        SetupRigidbody("kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/LeftShoulder");
        SetupRigidbody("kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/LeftShoulder/LeftArm/LeftForeArm/LeftHand/LeftFingerBase");
        SetupRigidbody("kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/RightShoulder");
        SetupRigidbody("kittenRoot/Hips/Spine/Spine1/Spine2/Spine3/RightShoulder/RightArm/RightForeArm/RightHand/RightFingerBase");

        if (MeowSounds.isPlaying) return true;
        // The death sound draws from slices 1 to 9, never slice 0. It is skipped if a slice is
        // already playing, but true is still returned.
        AudioIndex = Random.Range(1, AudioParts);
        MeowSounds.time = AudioStartPoints[AudioIndex];
        MeowSounds.Play();

        return true;
    }
}
