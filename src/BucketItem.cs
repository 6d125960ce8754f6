/*
 * SetPositionFromBucket gives implementers a PachinkoData to set their position from.
 */
using Godot;

public interface BucketItem
{
    public void SetPositionFromBucket(PachinkoData pachinkoData);
}
