/*
 * Moves the camera and reads gameplay input each frame while the game is unpaused or the DieCount
 * countdown runs. The camera eases toward the stack's root, and a tap or Space switches the
 * stack's direction. A swipe, A or D sets a one-shot order that DangoStack's Idle state uses as a
 * dShift row. Background layers scroll and the score label refreshes in the same pass. DangoStack
 * sets dangoStack in its Start and clears it on a fatal fall, which halts following and input but
 * not scrolling.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{   
    public Canvas canvas;
    public DangoStack dangoStack;
    public GameObject bg1,bg2,bg3;
    public Text score;
    bool isDrag=false;
    Vector3 downPosition=new Vector3(0,0,0);

    // Start is called before the first frame update
    void Start()
    {
        // Scales the UI from a layout 720 pixels wide; a screen 1080 pixels wide gives a factor of
        // 1.5.
        canvas.scaleFactor=Screen.width/720f;
        dangoStack=MapSystem.instance.dangoStack;
    }

    // Update is called once per frame
    void Update()
    {
        if(GameData.isPause==0||DieCount.f>0)
        {
            if(dangoStack!=null)
            {
                int dh=5;
                if(dangoStack.direction==3) dh=-5;
                if(dangoStack.root!=null)
                {
                    Vector3 tp=dangoStack.root.transform.position+new Vector3(dh,2,-100);
                    // Each frame covers a thirtieth of the remaining distance, so the camera slows
                    // as it nears the target.
                    transform.Translate((tp-transform.position)/30);
                }
                
                if(Input.GetMouseButtonDown(0))
                {
                    downPosition=Input.mousePosition;
                    isDrag=true;
                }
                if(Input.GetMouseButtonUp(0))
                {
                    // isDrag lasts until release only if the pointer stayed within 10 pixels of
                    // the press, so a tap switches direction and a swipe does not.
                    if(isDrag)
                    {
                        dangoStack.SwitchDirection();
                    }
                    isDrag=false;
                }

                if(isDrag)
                {
                    Vector3 arr=Input.mousePosition-downPosition;
                    if(arr.magnitude>10)
                    {
                        if(dangoStack.direction==2)
                        {
                            // With direction 2, a rightward swipe (20,0) gives 20>0 and order 6;
                            // an upward swipe (0,20) gives order 7.
                            if(arr.x>arr.y)
                            {
                                dangoStack.order=6;
                            }
                            else 
                            {
                                dangoStack.order=7;
                            }
                        }
                        else
                        {
                            // Here the split runs along arr.x = -arr.y: a swipe right or up gives
                            // 7, and a swipe left or down gives 4.
                            if(arr.x>-arr.y)
                            {
                                dangoStack.order=7;
                            }
                            else 
                            {
                                dangoStack.order=4;
                            }
                        }
                        isDrag=false;  
                    }
                }

                if(Input.GetKeyDown(KeyCode.Space))
                {
                    dangoStack.SwitchDirection();
                }

                if(Input.GetKeyDown(KeyCode.A)) 
                {
                    if(dangoStack.direction==2)
                    {
                        dangoStack.order=7;
                    }
                    else
                    {
                        dangoStack.order=4;
                    }
                }

                if(Input.GetKeyDown(KeyCode.D)) 
                {
                    if(dangoStack.direction==2)
                    {
                        dangoStack.order=6;
                    }
                    else
                    {
                        dangoStack.order=7;
                    }
                }
            }
            

            UpdateBG();

            score.text=GameData.score.ToString();
        }
    }

    private void UpdateBG()
    {
        bg1.transform.Translate(-0.02f,0,0);
        // Each layer wraps forward once it passes its left limit; bg1 at x -16.01 moves to 16.99.
        if(bg1.transform.localPosition.x<-16) bg1.transform.localPosition += new Vector3(33,0,0);
        bg2.transform.Translate(-0.01f,0,0);
        if(bg2.transform.localPosition.x<-14) bg2.transform.localPosition += new Vector3(28,0,0);
        bg3.transform.Translate(-0.03f,0,0);
        if(bg3.transform.localPosition.x<-14) bg3.transform.localPosition += new Vector3(28,0,0);
    }
}
