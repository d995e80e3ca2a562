public enum HandcarPlayerState
{
    Start,
    Ready,
    Move,
    Dead
}
