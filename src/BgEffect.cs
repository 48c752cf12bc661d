/*
 * Cross-fades a sprite material between two of six textures in bgs: _frame rises from 0 to 1 over
 * 100 frames and holds for 1100 more, then SwitchBg makes the old target the source and picks a
 * different target.
 */
using UnityEngine;

public class BgEffect : MonoBehaviour
{
    Material m;
    public Texture[] bgs;
    int f;
    int changeF=100;
    int waitF=1100;
    int m1=3;
    int m2=3;

    // Start is called before the first frame update
    void Start()
    {
        m=this.gameObject.GetComponent<SpriteRenderer>().material;
        f=changeF;
    }

    // Update is called once per frame
    void Update()
    {
        f++;
        m.SetFloat("_frame",Mathf.Min(1f,f*1f/changeF));
        if(f>=changeF+waitF)
        {
            SwitchBg();
        }
    }

    void SwitchBg()
    {
        Debug.Log("!!!");
        m1=m2;
        m2=Random.Range(0,6);
        while(m2==m1)
        {
            m2=Random.Range(0,6);
        }
        f=0;
        m.SetFloat("_frame",0);
        m.SetTexture("_MainTex1",bgs[m1]);
        m.SetTexture("_MainTex2",bgs[m2]);
    }
}
