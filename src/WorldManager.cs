/*
 * Callback contract reporting world-transition status through a single isBackToGameplay flag.
 */
using System.IO.Compression;
using Godot;





public interface WorldManager
{
    void OnWorldTransitonStatus(bool isBackToGameplay);


}
