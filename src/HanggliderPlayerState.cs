public enum HanggliderPlayerState
{
	Start,
	Ready,
	Fly,
	Dead
}
