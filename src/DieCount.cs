using UnityEngine;
using UnityEngine.UI;

public class DieCount : MonoBehaviour
{
    public Text countDown;
    public static int f;
    public GameObject pauseButton,countDownText;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(f>0)
        {
            f--;
            // Integer division, so 179 frames shows 2. Reaching zero resumes play and restores the
            // pause button.
            countDown.text=(f/60).ToString();
            if(f==0)
            {
                GameData.isPause=0;
                pauseButton.SetActive(true);
                countDownText.SetActive(false);
            }
        }
    }
}
