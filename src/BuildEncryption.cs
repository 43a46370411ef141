using System.Security.Cryptography;

public static class BuildEncryption
{
    // The build server's public key: the hash list is signed with its private half.
    const string PublicKey = @"-----BEGIN PUBLIC KEY-----
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA6XTrGEPiDMJLHiDwctKT
1Z039sB6pixFLae1xfC8eTLcSeHX+fHGIWwilIRQqysi6eNzBjjcT7fAZhMgVJ4E
M6MpnzH4Ud2ZP4cOfMKs4X3uf5NPEAH0Tg8rRKbLaN7YOqshEcufkHAm/d0GpXOh
oGhw4ZadFo3b6y7mc1Ibk7+G25NmCAl/86898zDNjGHGFsRyp69eVugzWbcxMJ/K
jVkO0E530xCde08umrJB0b/cg1b/1sAQEbXreAfpfnaOvUEfEPFxGamns0wRQ3uQ
o7lcMpDLfS+CQ5b4Ales+KnzbM9BOgAt0NWdy7H6NGfDGuxU8z5+nlvKHsT0RSaq
wwIDAQAB
-----END PUBLIC KEY-----";

    public static bool VerifySignedHash(byte[] data, byte[] signature)
    {
        using (var rsa = RSA.Create())
        {
            rsa.ImportFromPem(PublicKey);
            return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }
}
