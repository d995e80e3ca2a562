public enum MobileControllerType {
	Touchpad,
	GearVRL,
	GearVRR,
	DaydreamL,
	DaydreamR,
	Joystick,
	Gaze
}
