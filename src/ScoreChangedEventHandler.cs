/// <summary>
/// Handler signature taking a sender and plain EventArgs, so it carries no score value.
/// </summary>
public delegate void ScoreChangedEventHandler(object sender, System.EventArgs e);
