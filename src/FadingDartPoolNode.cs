/*
 * Animates darts that drift, fall and fade out after leaving play, in ten pools, one per dart
 * type. Each pool stores five floats per instance (see the layout below). CreateInstance records
 * the spawn state with a random velocity factor. OnUpdate removes instances more than 10 frames
 * old. OnDraw places and fades each sprite from the elapsed time alone, so no motion state is
 * stored between frames.
 */
using Godot;
using System.Collections.Generic;

public partial class FadingDartPoolNode : ObjectPoolArrayNode<DrawImplRenderingServer>
{
    [Export]
    protected Godot.Texture2D[] itemTexture;
    [Export]
    protected int zIndex = 0;

    public override DrawImplRenderingServer CreateObjectPoolDraw(int size, Godot.Node2D parent, int index){
        return new DrawImplRenderingServer(size, parent, itemTexture[index], zIndex);
    }

    public override int GetStartingSize(){
        return 10;
    }
    public override int GetDataStride(){
        return 5;
    }

    public override int GetArrayCount(){
        return 10;
    }
    
    public void CreateInstance(int type, float x, float y, float rotationRadians, long frame){
        //randomize velocity
        poolDataArray[type].CreateInstance(new float[]{
            x,
            y,
            rotationRadians,
            frame,
            GD.Randf() * 2 + 1
        });
    }

    public override void OnUpdate(long frame, float[] inputs){
        for (int pool = 0; pool < poolDataArray.Length; pool++){
            int count = poolDataArray[pool].count;
            List<float> dataList = poolDataArray[pool].GetData();
            // Walks from the end so that deleting an instance does not disturb the indices still
            // to be visited.
            for (int i = count - 1; i >= 0; i--){
                if (frame - dataList[DATA_STRIDE * i + 3] > 10){
                    poolDataArray[pool].DeleteInstance(i);
                }
            }
        }
    }
    /*
    data = 
    xpos: float 0
    ypos: float 1
    rotation: float 2
    frame: float 3
    velocityX: float 4
    */

    public override void OnDraw(long frame, float percentage){
        if (WorldController.CURRENT_WORLD != 0){
            return;
        }
        for (int pool = 0; pool < poolDataArray.Length; pool++){
            int count = poolDataArray[pool].count;
            List<float> dataList = poolDataArray[pool].GetData();
            List<Rid> spriteList = poolDrawArray[pool].GetSpriteList();
            for (int i = 0; i < count; i++){
                // Whole frames since spawn plus the fraction between ticks, so motion stays smooth
                // between updates.
                float time = (frame - dataList[DATA_STRIDE * i + 3] + percentage);
                // Drifts left by 2 × velocity per frame and falls with 0.512 × t². For velocity 2
                // at t = 5, that is x − 20 and y + 12.8.
                Godot.Vector2 pos = new Godot.Vector2(
                    dataList[DATA_STRIDE * i + 0] - dataList[DATA_STRIDE * i + 4] * 2f * time,
                    (dataList[DATA_STRIDE * i + 1] + 0.512f * time * time)
                );
                float rotation = dataList[DATA_STRIDE * i + 2] - 0.2f * dataList[DATA_STRIDE * i + 4] * time;
                Godot.Transform2D t = new Godot.Transform2D(rotation, pos);
                RenderingServer.CanvasItemSetTransform(spriteList[i], t);
                // Alpha reaches 0 at t = 10, matching the age at which OnUpdate deletes the
                // instance; at t = 5 it is 0.5.
                RenderingServer.CanvasItemSetSelfModulate(spriteList[i], new Color(1, 1, 1, 1f - (time / 10f)));
            }
        }
    }

    public void updateTextures(Godot.Texture2D[] updatedTextureSet){
        // Reads one texture per pool, so the set must hold at least GetArrayCount entries (10).
        for (int i = 0; i < poolDataArray.Length; i++){
            poolDrawArray[i].UpdateTexture(updatedTextureSet[i]);
        }
    }

}
