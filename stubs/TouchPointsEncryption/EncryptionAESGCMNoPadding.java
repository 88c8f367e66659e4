// Stand-in for the encryption library of the RENMETEC touch points host (not the product): the runnable jar
// ExternalLib/EncryptionAESGCMNoPadding.jar that the Cube's RENMETECTouchPointsAdapter runs with the JDK of the
// JavaJDKFolderPath parameter. Arguments: the card number, its expiry (YYMM) and the store's key. It encrypts
// "number;expiry" with AES/GCM/NoPadding (128-bit tag) under the SHA-256 of the key with a random 12-byte IV, and prints
// the cipher text (with its tag) and then the IV, each in hex on its own line. start.sh builds it (javac, jar).
import java.nio.charset.StandardCharsets;
import java.security.MessageDigest;
import java.security.SecureRandom;
import javax.crypto.Cipher;
import javax.crypto.spec.GCMParameterSpec;
import javax.crypto.spec.SecretKeySpec;

public class EncryptionAESGCMNoPadding {
    public static void main(String[] args) throws Exception {
        if (args.length != 3) {
            System.err.println("usage: EncryptionAESGCMNoPadding <card number> <expiry> <key>");
            System.exit(2);
        }
        byte[] key = MessageDigest.getInstance("SHA-256").digest(args[2].getBytes(StandardCharsets.UTF_8));
        byte[] iv = new byte[12];
        new SecureRandom().nextBytes(iv);
        Cipher cipher = Cipher.getInstance("AES/GCM/NoPadding");
        cipher.init(Cipher.ENCRYPT_MODE, new SecretKeySpec(key, "AES"), new GCMParameterSpec(128, iv));
        byte[] encrypted = cipher.doFinal((args[0] + ";" + args[1]).getBytes(StandardCharsets.UTF_8));
        System.out.println(hex(encrypted));
        System.out.println(hex(iv));
    }

    private static String hex(byte[] bytes) {
        StringBuilder text = new StringBuilder();
        for (byte b : bytes) {
            text.append(String.format("%02X", b));
        }
        return text.toString();
    }
}
