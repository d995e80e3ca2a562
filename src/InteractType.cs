public enum InteractType {
	Click,
	Hold
}
