/*
 * Moves a column of Dango pieces across MapArea grids one cell per step. In Idle, each unpaused
 * frame calls GoStep with a pending order or with the current direction. GoStep compares the
 * target cell's height with the column's top (globalk) and bottom (globalk-pointer) to stun the
 * column, break off its lower pieces, or jump. JumpTo and Drop set per-frame deltas that Update
 * applies for dt frames. After that, OnDropDone either lands the column, joining pieces and
 * applying block and coin effects, or calls Drop for one more level. stack keeps the leaf at index
 * 0 and the root at index pointer.
 */
using UnityEngine;

public class DangoStack : MonoBehaviour
{
    enum State{
        Idle,
        Jump,
        Drop,
    }

    MapArea inArea;
    int i,j,k;
    State state=State.Idle;
    public MapArea reviveArea;

    public int direction=2; // 0,1: y--,x++ ; 2,3: x--,y++ ; 0,2: y ; 1,3: x

    Dango[] stack=new Dango[99];
    int pointer=-1;
    public int order=-1;
    
    int dieCount=-1;

    int jumpTime=20;
    float dya=0.005f,dyb,dyc,dx,dza=0.005f,dzb,dzc,dz;
    /// <summary>
    /// Row d is the (i, j) offset for a step in direction d; rows 4 to 7 are diagonals, reached
    /// through the orders CameraController sets.
    /// </summary>
    int[,] dShift=new int[,]{{0,-1},{1,0},{0,1},{-1,0},{-1,-1},{1,-1},{1,1},{-1,1}};
    
    int dt;

    int dropTime=8;
    float dy;

    bool isSwitchDirection;

    int dropBreak;

    void Start()
    {
        Camera.main.GetComponent<CameraController>().dangoStack=this;
    }

    // Update is called once per frame
    void Update()
    {
        // An empty stack stays still until its death.
        if(GameData.isPause==0&&pointer>=0)
        {
            switch(state)
        {
            case State.Idle:
                
                // Looks four areas ahead; when the fourth area is missing, ExtendR is called on
                // the third.
                if(inArea.areaWidth>1&&inArea.nextArea.nextArea.nextArea.nextArea==null)
                    inArea.nextArea.nextArea.nextArea.ExtendR();

                // An order is used up by one step, after which steps follow direction again.
                if(order>=0)
                {
                    GoStep(order);
                    order=-1;
                }
                else GoStep(direction);

                if(isSwitchDirection)
                {
                    transform.localScale=new Vector3(-transform.localScale.x,1,1);
                    isSwitchDirection=false;
                    
                }
                
                break;
            
            case State.Jump:
                dt--;
                // y follows a parabola in the falling counter dt: at dt = jumpTime it equals the
                // start y, and at dt = 0 it equals dyc, the target y. x and z move linearly.
                gameObject.transform.localPosition=new Vector3(gameObject.transform.localPosition.x+dx,
                                            -dya*dt*dt+dyb*dt+dyc,
                                            gameObject.transform.localPosition.z+dz);
                if(dt<=0)
                {
                    state=State.Idle;
                    OnDropDone();
                }
                break;

            case State.Drop:
                dt--;
                gameObject.transform.localPosition=new Vector3(gameObject.transform.localPosition.x,
                                                            gameObject.transform.localPosition.y+dy,
                                                            gameObject.transform.localPosition.z+dz);
                if(dt<=0)
                {
                    state=State.Idle;
                    OnDropDone();
                }
                break;
        }
        }
        

        // Counts outside the pause check because a stun sets isPause to 1, yet the death must
        // still fire.
        if(dieCount>0) dieCount--;
        if(dieCount==0)
        {
            MapSystem.instance.Die();
            dieCount=-1;
        }
    }

    public int globali{get{return inArea.anchor[0]+i-inArea.startPoint[0];}}
    public int globalj{get{return inArea.anchor[1]+j;}}
    public int globalk{get{return inArea.anchor[2]+k;}}

    public void Init(MapArea inArea,int i,int j,int k,Dango dango)
    {
        this.inArea=inArea;
        this.i=i;
        this.j=j;
        this.k=k;
        
        Dango d=dango.leaf;
        stack[0]=d;
        pointer=0;
        transform.localPosition=MapSystem.IJK2XYZ2(new Vector3(i,j,k),inArea);

        while(d.parent!=null)
        {
            d=d.parent;
            pointer++;
            stack[pointer]=d;
        }

        d.transform.parent=transform;
        // Only the root is reparented; it sits at local level 1 - height, which is -2 for three
        // pieces.
        d.transform.localPosition=MapSystem.IJK2XYZ(new Vector3(0,0,1-d.height));

        reviveArea=inArea.nextArea;
    }

    /// <summary>
    /// Leaves the bottom dk pieces in the cell and returns the old root. dk = 0 returns null, and
    /// dk must not exceed pointer+1; breaking every piece leaves the stack empty.
    /// </summary>
    Dango Break(int dk)
    {
        if(dk==0) return null;
        Dango r=stack[pointer];
        stack[pointer].transform.parent=inArea.transform;
        pointer-=dk;
        if(pointer>=0)
        {
            stack[pointer].parent=null;
            stack[pointer].transform.parent=transform;
        }
        // Example: pointer 4 and dk 2 leave pointer at 2; index 3 is the top of the broken part,
        // so its link to the new root at index 2 is cut, and the broken part's root is recorded in
        // the cell.
        stack[pointer+1].child=null;
        inArea.dangos[i,j]=stack[pointer+1].root;
        return r;
    }

    void Connect(Dango other)
    {
        GameData.thisExp+=other.height;

        Dango leaf=other.leaf;
        int h=other.height;

        // The other column goes beneath this one: the current root is hung from its leaf, and its
        // pieces are appended from leaf to root, so pointer 1 plus a column of height 3 gives
        // pointer 4.
        stack[pointer].transform.parent=other.leaf.transform;
        other.transform.parent=transform;

        leaf.child=stack[pointer];
        stack[pointer].parent=leaf;
        pointer++;
        stack[pointer]=leaf;
        for(int w=1;w<h;w++)
        {
            pointer++;
            stack[pointer]=stack[pointer-1].parent;
        }
    }

    public void GoStep(int d)
    {
        GameData.score++;
        int[] tarCell=new int[]{i+dShift[d,0],j+dShift[d,1]};
        Point visited=MapSystem.Visit(new Point(inArea,tarCell[0],tarCell[1]));

        if(visited.inArea==null)
        {
            #pragma warning disable
            // NewMapArea(1000, …) builds an area at the target's global cell, with its level one
            // below the column's bottom.
            MapArea newArea=MapSystem.instance.NewMapArea(1000,new int[]{ tarCell[0]+inArea.anchor[0]-inArea.startPoint[0],
                                                                        tarCell[1]+inArea.anchor[1]-inArea.startPoint[1],
                                                                        k-pointer+inArea.anchor[2]-1});
            newArea.prevArea=inArea;
            #pragma warning restore
            visited.inArea=newArea;
        }

        int tarHeight;
        if(visited.inArea!=inArea)
        {
            tarHeight=visited.inArea.GetHeight(visited.i,visited.j);
        }
        else
        {
            tarHeight=inArea.GetHeight(tarCell[0],tarCell[1]);
        }

        // When the target is higher than the column's top, the column is stunned, paused and given
        // a 30-frame death. When it is only higher than the bottom, the lower pieces break off and
        // the rest jump up one level. Example: pointer 2 and globalk 5 put the bottom at 3; a
        // tarHeight of 4 means Break(1).
        if(tarHeight>globalk-pointer)
        {
            if(tarHeight>globalk)
            {
                GameData.isPause=1;
                stack[pointer].Stun();
                dieCount=30;
            }
            else
            {
                Dango b=Break(tarHeight-globalk+pointer);
                b.Stun();
                inArea=visited.inArea;
                tarCell[0]=visited.i;
                tarCell[1]=visited.j;
                JumpTo(tarCell[0],tarCell[1],globalk-inArea.anchor[2]+1);
            }
        }
        else
        {     
            // A target height more than 9999 below the top is handled apart: if FindMarshmallow
            // finds a type 3 piece, that piece turns and the landing height is set ptr levels
            // below the bottom. Otherwise death follows in 100 frames and the camera stops
            // following.
            if(tarHeight-globalk<-9999)
            {
                int ptr=FindMarshmallow();
                if(ptr>0)
                {
                    dropBreak=ptr;
                    stack[pointer-ptr+1].ToMarshmallow();
                    if(visited.inArea==inArea)
                        visited.inArea.ToMarshmallow(visited.i,visited.j,k-pointer-1-ptr);
                    else
                        visited.inArea.ToMarshmallow(0,0,-ptr);
                    tarHeight=globalk-pointer-1-ptr;
                }
                else
                {
                    if(dieCount<0) dieCount=100;
                    Camera.main.GetComponent<CameraController>().dangoStack=null;
                }
            }

            // k is re-expressed against the target area's anchor, so the global level stays the
            // same.
            k=globalk-visited.inArea.anchor[2];
            inArea=visited.inArea;
            tarCell[0]=visited.i;
            tarCell[1]=visited.j;

            // Bottom minus target height picks the jump level: 0 gives k+1, 1 keeps k, and
            // anything else gives k-1, with OnDropDone's Drop steps covering the rest.
            switch(globalk-pointer-tarHeight)
            {
                case 0:
                    tarHeight=k+1;
                    break;
                case 1:
                    tarHeight=k;
                    break;
                default:
                    tarHeight=k-1;
                    break;
            }

            JumpTo(tarCell[0],tarCell[1],tarHeight);
            
            
        }
        
        
    }

    void JumpTo(int i,int j,int k)
    {
        if(SaveData.seOn)
            GameData.jumpAudio.Play();
        Vector3 orig=gameObject.transform.localPosition;
        Vector3 tar=MapSystem.IJK2XYZ2(new Vector3(i,j,k),inArea);
        dx=(tar.x-orig.x)/jumpTime;
        dyc=tar.y;
        // dyb makes the parabola start at orig.y; dx and dz split the move into jumpTime equal
        // parts.
        dyb=(orig.y-tar.y+dya*jumpTime*jumpTime)/jumpTime;
        dz=(tar.z-orig.z)/jumpTime;
        dzc=tar.z;
        dzb=(orig.z-tar.z-dza*jumpTime*jumpTime)/jumpTime;

        dt=jumpTime;
        this.i=i;this.j=j;this.k=k;
        state=State.Jump;
    }

    void OnDropDone()
    {
        transform.localPosition=MapSystem.IJK2XYZ2(new Vector3(i,j,k),inArea);

        int po=pointer+1;
        // po is the column size, or 0 when the cell already records a piece of this column, in
        // which case landing compares globalk with the cell's height alone.
        if(inArea.dangos[i,j]!=null && inArea.dangos[i,j].transform.IsChildOf(transform)) po=0;

        // Landing needs the top to sit exactly po levels above the cell's height; otherwise the
        // column drops one level and checks again.
        if(globalk==inArea.GetHeight(i,j)+po)
        {
            state=State.Idle;
            
            if(inArea.dangos[i,j]!=null&&po>0)
            {
                SaveData.coin+=inArea.dangos[i,j].height;
                Connect(inArea.dangos[i,j]);
            }
            else
                inArea.dangos[i,j]=stack[pointer];

            // On block type 2, a bottom piece whose type is not 2 breaks off and dies; a type 2
            // bottom plays Invincible instead.
            if(inArea.GetBlockType(i,j)==2)
            {
                if(stack[pointer].type!=2)
                {
                    Dango b=Break(1);
                    b.Die();
                }
                else
                {
                    stack[pointer].Invincible();
                }
            }
            if(inArea.GetBlockType(i,j)==3)
            {
                // On block type 3, Break(dropBreak-1) frees the pieces marked in GoStep to fall;
                // with dropBreak 1 this is Break(0), which returns null.
                Dango b=Break(dropBreak-1);
                if(b!=null)
                    b.isDrop=true;
                Break(1);
            }
            if(inArea.GetBlockType(i,j)==4)
            {
                BottomToStrawberry();
                MapSystem.instance.Coloring(new Point(inArea,i,j));
            }
            if(inArea.coins[i,j]!=null)
            {
                Destroy(inArea.coins[i,j]);
                GameData.thisCoin+=2;
                if(SaveData.seOn)
                    GameData.coinAudio.Play();
            }

            if(inArea==reviveArea && inArea.nextArea!=null)
                reviveArea=inArea.nextArea;
        }
        else
        {
            Drop();
        }
    }

    void Drop()
    {
        k--;
        Vector3 orig=gameObject.transform.localPosition;
        Vector3 tar=MapSystem.IJK2XYZ2(new Vector3(i,j,k),inArea);
        dy=(tar.y-orig.y)/dropTime;
        dz=(tar.z-orig.z)/dropTime;
        dt=dropTime;
        state=State.Drop;
    }

    public Dango root{get{
        if(pointer>=0) return stack[pointer];
        else 
        {
            // Reading root on an empty stack starts a 30-frame death once; CameraController reads
            // root every frame.
            if(dieCount<0)
            {
                dieCount=30;
            }
            return null;
        }
    }}

    public void SwitchDirection()
    {
        // Swaps directions 2 and 3; the flip flag toggles, so two switches before the next Idle
        // frame cancel each other visually.
        direction=5-direction;
        isSwitchDirection=!isSwitchDirection;

    }

    public int GetBottomType{get{return stack[pointer].type;}}

    void BottomToStrawberry()
    {
        // Needs at least two pieces: the root is destroyed and a new type 1 strawberry piece is
        // joined beneath, and the extra experience that Connect adds is taken back by one.
        if(pointer>0)
        {
            Dango oldbot=stack[pointer];
            Break(1);
            Destroy(oldbot.gameObject);
            Dango newbot=MapSystem.instance.NewDango(inArea,1,i,j,k-pointer-1,null);
            newbot.ToStrawberry();
            Connect(newbot);
            GameData.thisExp--;
        }
    }

    int FindMarshmallow()
    {
        for(int w=pointer;w>0;w--)
        {
            if(stack[w].type==3)
            {
                // Counts pieces from the root up to the piece found; pointer 3 with type 3 at
                // index 2 gives 2. Index 0 is never checked.
                return pointer-w+1;
            }
        }
        return -1;
    }
}
