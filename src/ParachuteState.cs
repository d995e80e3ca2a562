public enum ParachuteState
{
    Base,
    Open,
    Damage
}
