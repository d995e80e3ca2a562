public enum ParachutePlayerState
{
    Start,
    CatapultLoad,
    CatapultLaunch,
    Fly,
    Parachute,
    Damage,
    Dead
}
