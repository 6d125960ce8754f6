/*
 * Runs a fixed-step loop on top of Godot's variable frame callback. Elapsed time accumulates, and
 * each whole FRAME_DURATION advances the frame counter and sends every listener an update with the
 * input gathered since the last step. After the steps, each listener gets a draw call with the
 * leftover fraction of a step.
 */
using Godot;
using System.Collections.Generic;

public partial class UpdateCoordinatorNode : Node
{
  public const int FRAMES_PER_SECOND = 30;
  private const float FRAME_DURATION = 0.033f;
  internal int frame = 0;
  float frameTime = 0;
  public static UpdateCoordinatorNode instance;
  InputManager inputManager = new InputManager();
  List<LoopListener> listeners = new List<LoopListener>();
  public override void _Ready()
  {
    instance = this;
  }
  public void AddListener(LoopListener listener)
  {
    listeners.Add(listener);
  }
  internal void RemoveListener(LoopListener listener)
  {
    listeners.Remove(listener);
  }

  public override void _UnhandledInput(InputEvent @event)
  {
    inputManager._UnhandledInput(@event);
  }

  public override void _Process(double delta)
  {
    float actualDelta = (float)delta;
    frameTime += actualDelta;
    // Clamped to 1 for the input manager, unlike the ratio later passed to OnDraw.
    float drawFrameTime = frameTime > FRAME_DURATION ? 1.0f : frameTime / FRAME_DURATION;
    inputManager.OnDrawFrame(drawFrameTime);
    int ongoingSkip = 0;
    // Runs at most 8 steps per call. After a 0.5 s stall, 8 steps run and about 0.236 s stays in
    // frameTime to be worked off on later frames, so OnDraw can receive a ratio above 1 meanwhile.
    while (frameTime > FRAME_DURATION)
    {
      frameTime -= FRAME_DURATION;
      float[] inputArray = inputManager.GetInputAndReset();
      frame++;
      foreach (LoopListener listener in listeners)
      {
        listener.OnUpdate(frame, inputArray);
      }
      ongoingSkip++;
      if (ongoingSkip >= 8)
      {
        break;
      }
    }
    foreach (LoopListener listener in listeners)
    {
      listener.OnDraw(frame, frameTime / FRAME_DURATION);
    }
  }
}
