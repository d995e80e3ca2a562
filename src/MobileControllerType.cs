public enum MobileControllerType {
	None,
	Touchpad,
	GearVRL,
	GearVRR,
	DaydreamL,
	DaydreamR,
	Joystick,
	Gaze
}
