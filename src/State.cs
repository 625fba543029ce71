/// <summary>
/// Names the phases a session can be in, from file selection through play, pause, end and error to
/// inning recording.
/// </summary>
[System.Serializable]
public enum State { SelectFile, ReadingFiles, Game, Paused, End, Error, RecordOneInningScreen, RecordOneInning };
