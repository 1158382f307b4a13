/*
 * When a fish is awake: in the day, or at night.
 */
public enum FishAwakeMode
{
	Day,
	Night
}
