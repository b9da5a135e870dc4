/// <summary>
/// Two values; man is 0 and woman is 1.
/// </summary>
public enum Gender {
	man,
	woman
}
