using UnityEngine;

/// <summary>
/// The game's sounds, filled in the scene.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    [Header("Variables, that need to be set before launch")]
    public AudioSource step1;
    public AudioSource step2;
    public AudioSource step3;
    public AudioSource step4;
    public AudioSource step5;
    public AudioSource step6;
    public AudioSource step7;
    public AudioSource jump1;
    public AudioSource jump2;
    public AudioSource doubleJump;
    public AudioSource dash;
    public AudioSource wallSlide;
    public AudioSource wallJump;
    public AudioSource pressurePlate;
    public AudioSource breakingPlatform;
    public AudioSource movingPlatform;
    public AudioSource smashingBoulder;
    public AudioSource weaponActive;
    public AudioSource weaponIdle;
    public AudioSource collectible;
}
