/*
 * Stores stuck darts as three floats each (x, y, rotation) in ten pooled data arrays, each drawn
 * by its own multimesh. CreateInstance writes a dart's data and its instance transform; KnockAll
 * moves every stored dart to the falling dart pool, then empties the arrays. OnUpdate counts
 * frames and clears all darts on a fixed cycle.
 */
using Godot;
using System;

public partial class StuckDartPoolNode: FixedObjectPoolArrayNode<DrawImplMultiMesh2D> {
    [Export] protected int[] zIndex = new int[]{5,2};
    [Export] protected Texture2D[] itemTexture;

    /// <summary>
    /// 60*5*60 = 18000 update frames between automatic clears.
    /// </summary>
    const int CLEAR_COOLDOWN_FRAMES = 60*5*60;
    int framesUntilClear = CLEAR_COOLDOWN_FRAMES;
    [Export] FallingDartPoolNode fallingDartPoolNode;

    public override DrawImplMultiMesh2D CreateObjectPoolDraw(int size, Node2D parent, int index){
        int dataArrayIndex = index % 2;
        int currentLayer = Mathf.FloorToInt(index / 2f);
        // Odd indices sit below even ones by 10, e.g. index 3 gives 2+2+0 = 4 and index 2 gives
        // 2+2+10 = 14.
        int getLayer = 2 + 2 * currentLayer + (1-dataArrayIndex) * 10;

        return new DrawImplMultiMesh2D(size, parent, itemTexture[index], getLayer);
    }

    public void KnockAll(long frame){
        for(int i = 0; i < poolDataArray.Length; i++){
            int activeAmount = poolDataArray[i].count;
            float[] activeData = poolDataArray[i].GetData();

            for(int j = 0; j < activeAmount; j++){
                // The array index i becomes the falling dart's type.
                fallingDartPoolNode.CreateInstance(i,
                    activeData[DATA_STRIDE * j], 
                    activeData[DATA_STRIDE * j + 1],
                    activeData[DATA_STRIDE * j + 2],
                    frame);
            }
            // Emptied only after every dart is copied, so each dart exists in only one pool.
            poolDataArray[i].DeleteAll();
        }
    }
    public void ClearAll(){
        for(int i = 0; i < poolDataArray.Length; i++){
            poolDataArray[i].DeleteAll();
        }
    }

    public override int GetMaxSize(int index){
        if(index < 2){
            return 1024;
        }
        else{
            return 256;
        }
    }
    
    public override int GetDataStride(){
        return 3;
    }
    
    public override int GetArrayCount(){
        return 10;
    }

    public void CreateInstance(int type, Vector2 pos, float rotationRadians){
        // The returned slot also serves as the multimesh instance index.
        int createdIndex = poolDataArray[type].CreateInstance(new float[]{pos.X, pos.Y, rotationRadians});
        
        Transform2D transform = new Transform2D(rotationRadians, pos);

        //Update Transform
        poolDrawArray[type].GetMultiMesh().SetInstanceTransform2D(createdIndex, transform);
    }

    public override void OnUpdate(long frame, float[] input){
        framesUntilClear--;
        // The counter resets even when the end game skips the clear, so the next try waits a full
        // cycle.
        if(framesUntilClear < 0){
            GD.Print("Dart Clear Time");
            if(WorldController.CURRENT_WORLD != WorldController.END_GAME){
                GD.Print("Did Clear Darts");
                ClearAll();
            }
            framesUntilClear = CLEAR_COOLDOWN_FRAMES;
        }
    }
    public override void OnDraw(long frame, float percentage){ 
        
    }
    public void updateTextures(Texture2D[] updatedTextureSet){
        //Update Draw Array For Each Data Array
        for(int i = 0; i < poolDataArray.Length; i++){
            // updatedTextureSet needs an entry for every data array.
            poolDrawArray[i].UpdateTexture(updatedTextureSet[i]);
        }
    }
    
}
