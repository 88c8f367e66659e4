/*
 * Checks that a value encrypted by RC4DataEncryption reads back through the DecryptDataByRC4
 * extension, and that a whitespace-only value decrypts to an empty string.
 */
using CTMS.Helper.Extensions;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    public class RC4DecryptionTests
    {
        [Fact]
        public void DecryptDataByRC4_reads_back_a_value_encrypted_with_the_same_key()
        {
            var encrypted = RC4DataEncryption.EncryptData("sftp-P@ss 1");

            // Rules out an output equal to the input before the round trip is checked.
            Assert.NotEqual("sftp-P@ss 1", encrypted);
            Assert.Equal("sftp-P@ss 1", encrypted.DecryptDataByRC4());
        }

        [Fact]
        public void DecryptDataByRC4_gives_empty_for_a_blank_value()
        {
            Assert.Equal(string.Empty, "  ".DecryptDataByRC4());
        }
    }
}
