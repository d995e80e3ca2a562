public enum GearVrControllerType {
	Touch,
	GearVr
}
