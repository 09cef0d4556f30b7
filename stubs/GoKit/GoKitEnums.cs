// Stand-in for the GoKit tween kit's enums EaseType, UpdateType and MaterialColorType: the values
// the game names, plus the default update type.
public enum EaseType
{
	Linear,
	SineOut,
	CircOut,
	CubicOut,
	BackOut
}

public enum UpdateType
{
	Update,                     // scaled time (Time.deltaTime), the default
	TimeScaleIndependentUpdate  // real time, runs on while the game is paused
}

public enum MaterialColorType
{
	Color   // the material's main colour (Material.color)
}
