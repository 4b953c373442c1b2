/// <summary>
/// Defines four difficulty levels valued 0 to 3, and three play modes.
/// </summary>
public enum Difficulty {
  Easy = 0,
  Medium = 1,
  Hard = 2,
  Expert = 3
} 

public enum Mode {
  Band = 0,
  Melody = 1,
  Drum = 2
} 
