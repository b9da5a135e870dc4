/// <summary>
/// Contract for reversible string encryption, plus an implementation that returns each input
/// unchanged.
/// </summary>
public interface Encryptor {
	string Encrypt(string plainText);
	string Decrypt(string cipherText);
}

public class PassThroughtEncryptor : Encryptor {
	public string Encrypt(string plainText) {
		return plainText;
	}
	public string Decrypt(string cipherText) {
		return cipherText;
	}
}
