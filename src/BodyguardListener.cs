/*
 * Two callbacks for implementers: after the bodyguard's in-animation, and OnGoPressedForReal.
 */
using Godot;

public interface BodyguardListener
{
    void AfterBodyguardAnimIn();

    void OnGoPressedForReal();
}
