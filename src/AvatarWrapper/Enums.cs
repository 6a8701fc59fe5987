/*
 * Numbered enumerations for abilities, animations in a fixed order, and gender-neutral avatar
 * animation presets.
 */
namespace AvatarWrapper
{
    public enum ABILITY
    {
        TopSpeed=1,
        Accelerate=2,
        Endurance=3,
        Cornering=4,
        Sprint=5,
        Jump=6,
        Throw=7
    }

    /// <summary>
    /// All three enums start at 1, so no member has each enum's default value 0. AnimationsInOrder
    /// runs without gaps from 1 to 21, and the presets from 1 to 20.
    /// </summary>
    public enum AnimationsInOrder
    {
        Climb = 1,
        Crawl = 2,
        Faint = 3,
        Jump = 4,
        Kick = 5,
        PickUp = 6,
        Pull = 7,
        Punch = 8,
        Push = 9,
        Run = 10,
        SitIdle = 11,
        Steer = 12,
        StrafeLeft = 13,
        StrafeRight = 14,
        SwimFreestyle = 15,
        SwimUnderwater = 16,
        SwingBat = 17,
        SwingClub = 18,
        SwingHammer = 19,
        Throw = 20,
        Walk=21
    }

    public enum AvatarGenderNeutralAnimationPreset
    {
        Celebrate=1,Clap=2,Angry=3,Confused=4,
        Cry=5,CheckHand=6,LookAround=7,ShiftWeight=8,
        Laugh=9,Surprise=10,Yawn=11,
        Stand0=12,Stand1=13,Stand2=14,Stand3=15,
        Stand4=16,Stand5=17,Stand6=18,Stand7=19,Wave=20,
    }
}
