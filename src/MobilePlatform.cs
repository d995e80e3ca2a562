public enum MobilePlatform {
	GearVR,
	Daydream,
	Cardboard
}
