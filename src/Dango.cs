/*
 * Represents one piece of a column as a node in a parent/child chain, where the root has no parent
 * and the leaf has no child, and plays the piece's Spine animations. Init links the node to its
 * parent both ways. The height, leaf and root properties walk the chain recursively. Stun spreads
 * along the children, and only the leaf shows its stun marker.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class Dango : MonoBehaviour
{
    int i,j,k;
    public int type;
    MapArea inArea;
    int direction;
    Sprite[] sprites;
    public bool isDrop;

    SkeletonAnimation sa;

    public SkeletonDataAsset strawberry;
    public Material strawberryMaterial;

    Spine.AnimationState saState;
    [SpineAnimation()]
    public string idleAnimationName;
    [SpineAnimation()]
    public string stunAnimationName;
    [SpineAnimation()]
    public string dieAnimationName;

    SpriteRenderer sr;
    int fps, idleStart, idleFrame;

    public Dango parent,child;

    // Start is called before the first frame update
    void Start()
    {
        sa=gameObject.transform.Find("DangoSpine").GetComponent<SkeletonAnimation>();
        saState=sa.AnimationState;

        saState.SetAnimation(0,idleAnimationName,true);
    }

    // Update is called once per frame
    void Update()
    {
        if(isDrop)
        {
            // A dropped piece sinks 0.1 units per frame and has no stopping point.
            transform.Translate(0,-0.1f,0);
        }
    }

    public void  Init(MapArea area,int type,int i,int j,int k,Dango parent)
    {
        this.type=type;
        this.inArea=area;
        this.i=i;
        this.j=j;
        this.k=k;
        this.parent=parent;
        if(parent!=null)
        {
            parent.child=this;
        }
    }

    /// <summary>
    /// Counts this node and every descendant; a root with two descendants gives 3.
    /// </summary>
    public int height{get{
        if(child==null) return 1;
        return child.height+1;
    }}

    public Dango leaf{get{
        if(child==null) return this;
        return child.leaf;
    }}

    public Dango root{get{
        if(parent==null) return this;
        return parent.root;
    }}

    public void Stun()
    {
        saState.SetAnimation(0,stunAnimationName,true);
        if(child!=null)
        {
            child.Stun();
        }
        else
        {
            transform.Find("stun").gameObject.SetActive(true);
        }
    }

    public void Die()
    {
        sa.loop=false;
        saState.SetAnimation(0,dieAnimationName,false);
    }

    public void Invincible()
    {
        saState.SetAnimation(0,"Invincible",false);
        // Queues idle to loop 0.5 seconds after Invincible begins.
        saState.AddAnimation(0,"idle",true,0.5f);
    }

    public void ToStrawberry()
    {
        gameObject.transform.Find("DangoSpine").GetComponent<SkeletonAnimation>().skeletonDataAsset=strawberry;
        // Awake rebuilds the skeleton so that the swapped data asset takes effect.
        gameObject.transform.Find("DangoSpine").GetComponent<SkeletonAnimation>().Awake();
    }

    public void ToMarshmallow()
    {
        saState.SetAnimation(0,"change( brick)",false);
    }
    
}
