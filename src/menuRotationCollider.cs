/// <summary>
/// The lock on turning the main menu's button ring (EllipseRotation): while set, drags do not
/// turn it. The ring sets it while it turns to a button and clears it when done.
/// </summary>
static class menuRotationCollider
{
	public static bool isLocked;
}
