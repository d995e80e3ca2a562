public enum SledPlayerState {
    Start,
    CatapultLoad,
    CatapultLaunched,
    StartSlide,
    Slide,
    Damage,
    Finish,
    Dead
}
