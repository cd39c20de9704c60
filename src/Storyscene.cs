/*
 * Scripts an opening cutscene as a timeline keyed on Main.TimeLeft, with StoryStatus holding the
 * last step reached. From TimeLeft 237 down, the Protected-tagged kitten runs to RunToSpot, meows
 * twice, runs to JumpCoin and jumps to JumpTarget. A child text panel then fades in and the camera
 * moves to a fixed spot. Last, the panel fades back and this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Storyscene : MonoBehaviour
{

    private int StoryStatus;
    private GameObject Kitten;
    private Vector3 RunToSpot;
    private Vector3 JumpPosition;
    private Vector3 JumpTarget;
    private Vector3 TargetCameraPos;

    // Use this for initialization
    private void Start()
    {
        Main.MainScript.HideTopLeftUI();

        var TextOnTop = GameObject.Find("TextOnTop");

        if (TextOnTop)
            TextOnTop.SetActive(false);

        RunToSpot = GameObject.Find("RunToSpot").transform.position;
        JumpPosition = GameObject.Find("JumpCoin").transform.position;
        JumpTarget = GameObject.Find("JumpTarget").transform.position;
        TargetCameraPos = new Vector3(0, 8.46f, -6);

        // -1 means the timeline has not begun; Kitten stays null until then.
        StoryStatus = -1;

        // Lowers the main audio volume by a quarter; the later Stop and Play keep this lower
        // volume.
        Main.MainScript.GetComponent<AudioSource>().volume *= 0.75f;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Main.TimeLeft <= 237)
        {
            if (StoryStatus == -1)
            {
                // Stop then Play restarts the music from its beginning.
                Main.MainScript.GetComponent<AudioSource>().Stop();
                Main.MainScript.GetComponent<AudioSource>().Play();

                Kitten = GameObject.FindGameObjectWithTag("Protected");
                Kitten.transform.LookAt(RunToSpot);

                var kittenAnim = Kitten.GetComponent<Animation>();
                // Run and Jump play at 0.6 speed for the rest of the scene.
                kittenAnim["Run"].speed = 0.6f;
                kittenAnim["Jump"].speed = 0.6f;

                kittenAnim.Play("Run");


                StoryStatus = 0;
            }

            // Statuses 0 and 1 move the kitten 4 units per second toward RunToSpot. MoveTowards
            // lands exactly on the target, so the equality check fires on arrival and Idle fades
            // in.
            if (StoryStatus < 2)
            {
                if (Kitten.transform.position != RunToSpot)
                {
                    Kitten.transform.position = Vector3.MoveTowards(Kitten.transform.position, RunToSpot,
                        4f*Time.deltaTime);
                    if (Kitten.transform.position == RunToSpot)
                    {
                        Kitten.GetComponent<Animation>().CrossFade("Idle", 0.2f);
                    }
                }
            }
            else if (StoryStatus > 11)
            {
                // From status 12 on, the camera moves 5 units per second to TargetCameraPos and
                // OnCameraChange is called each frame. The final steps wait until the camera has
                // arrived.
                Main.MainCameraTransform.position = Vector3.MoveTowards(Main.MainCameraTransform.position,
                    TargetCameraPos, 5f*Time.deltaTime);
                Main.MainScript.OnCameraChange();
                if (Main.MainCameraTransform.position == TargetCameraPos)
                {
                    // Once it is there, TimeLeft 218 fades the panel back to 1/15 alpha in 0.2 s
                    // (status 13), and 217.8 destroys this object.
                    if (Main.TimeLeft <= 217.8f)
                        Destroy(gameObject);
                    else if (Main.TimeLeft <= 218f && StoryStatus == 12)
                    {
                        var TextOnTop = transform.GetChild(3);

                        if (TextOnTop)
                        {
                            var border = TextOnTop.GetComponent<Image>();
                            border.CrossFadeAlpha(0.066666666666666666666666666666667f, 0.2f, false); //1/15 
                        }

                        StoryStatus = 13;
                    }
                }
            }
        }


        // These nested thresholds run in order within one frame, so a large drop in TimeLeft can
        // advance several statuses at once. Statuses 1, 3, 4, 6, 7, 10 and 11 have no action of
        // their own.
        if (StoryStatus < 12)
        {
            if (Main.TimeLeft <= 235)
            {
                if (StoryStatus == 0)
                {
                    StoryStatus = 1;
                }

                if (Main.TimeLeft <= 231)
                {
                    if (StoryStatus == 1)
                    {
                        StoryStatus = 2;
                        Kitten.GetComponent<KittenController>().Meow();
                    }

                    if (Main.TimeLeft <= 230.79f && StoryStatus > 1)
                    {
                        if (StoryStatus == 2)
                        {
                            StoryStatus = 3;
                        }

                        if (Main.TimeLeft <= 230.29f)
                        {
                            if (StoryStatus == 3)
                            {
                                StoryStatus = 4;
                            }

                            if (Main.TimeLeft <= 225.79f)
                            {
                                if (StoryStatus == 4)
                                {
                                    StoryStatus = 5;

                                    Kitten.GetComponent<KittenController>().Meow();
                                }

                                if (Main.TimeLeft <= 225.59f)
                                {
                                    if (StoryStatus == 5)
                                    {
                                        StoryStatus = 6;
                                    }

                                    if (Main.TimeLeft <= 225.09f)
                                    {
                                        if (StoryStatus == 6)
                                        {
                                            StoryStatus = 7;
                                        }

                                        // At 224 the kitten turns and runs toward JumpPosition.
                                        // Status 8 keeps moving it each frame until it arrives.
                                        if (StoryStatus == 7 && Main.TimeLeft <= 224)
                                        {
                                            Kitten.transform.LookAt(JumpPosition);
                                            var kittenAnim = Kitten.GetComponent<Animation>();

                                            kittenAnim.CrossFade("Run", 0.2f);

                                            StoryStatus = 8;
                                        }
                                        if (StoryStatus == 8)
                                        {
                                            Kitten.transform.position = Vector3.MoveTowards(Kitten.transform.position, JumpPosition, 4f*Time.deltaTime);
                                            
                                            if (Kitten.transform.position == JumpPosition)
                                            {
                                                // Facing uses JumpTarget's x and z with y 0. Status
                                                // 9 then moves the kitten to JumpTarget at the same
                                                // 4 units per second while Jump plays.
                                                Kitten.transform.LookAt(new Vector3(JumpTarget.x, 0, JumpTarget.z));

                                                Kitten.GetComponent<Animation>().CrossFade("Jump", 0.2f);
                                                StoryStatus = 9;
                                            }
                                        }

                                        if (StoryStatus == 9)
                                        {
                                            Kitten.transform.position = Vector3.MoveTowards(Kitten.transform.position, JumpTarget, 4f*Time.deltaTime);
                                            
                                            if (Kitten.transform.position == JumpTarget)
                                            {
                                                StoryStatus = 10;
                                            }
                                        }

                                        // Status 10 is set only when the jump lands, so steps 11
                                        // and 12 wait for the landing as well as TimeLeft 221.5
                                        // and 221.29.
                                        if (Main.TimeLeft <= 221.5f)
                                        {
                                            if (StoryStatus == 10)
                                            {
                                                StoryStatus = 11;
                                            }
                                            if (StoryStatus == 11 && Main.TimeLeft <= 221.29f)
                                            {
                                                var TextOnTop = this.transform.GetChild(3);

                                                if (TextOnTop)
                                                {
                                                    TextOnTop.gameObject.SetActive(true);

                                                    // The panel starts at 1/15 alpha and cross-fades to
                                                    // full over 0.2 s; it returns to 1/15 at 218.
                                                    TextOnTop.GetComponent<CanvasRenderer>().SetAlpha(1f/15f);
                                                    var border = TextOnTop.GetComponent<Image>();
                                                    border.CrossFadeAlpha(1, 0.2f, false);
                                                }
                                                StoryStatus = 12;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
