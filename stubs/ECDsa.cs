// Replacement for System.Security.Cryptography.ECDsa, compiled in only when the build is not on
// Windows (see src/CaldeVan.csproj): Mono's ECDsa.Create(ECCurve) throws NotImplementedException,
// so MsaAuth's request signing could not start. It holds only the members MsaAuth calls and does
// real ECDSA through the BouncyCastle.Cryptography package. It shadows the framework's type in this
// assembly (warning CS0436, silenced for these builds alone).
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;

namespace System.Security.Cryptography
{
    internal sealed class ECDsa : IDisposable
    {
        readonly ECCurve _curve;
        readonly ECPrivateKeyParameters _priv;
        readonly ECPublicKeyParameters _pub;

        ECDsa(ECCurve curve, AsymmetricCipherKeyPair pair)
        {
            _curve = curve;
            _priv = (ECPrivateKeyParameters)pair.Private;
            _pub = (ECPublicKeyParameters)pair.Public;
        }

        /// <summary>A new key pair on the named curve, looked up by its OID (nistP256: 1.2.840.10045.3.1.7).</summary>
        public static ECDsa Create(ECCurve curve)
        {
            X9ECParameters x9 = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(curve.Oid.Value));
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(new ECDomainParameters(x9.Curve, x9.G, x9.N, x9.H), new SecureRandom()));
            return new ECDsa(curve, gen.GenerateKeyPair());
        }

        public ECParameters ExportParameters(bool includePrivateParameters)
        {
            Org.BouncyCastle.Math.EC.ECPoint q = _pub.Q.Normalize();
            return new ECParameters
            {
                Curve = _curve,
                Q = new ECPoint { X = q.AffineXCoord.GetEncoded(), Y = q.AffineYCoord.GetEncoded() },
                D = includePrivateParameters ? Fixed(_priv.D, q.AffineXCoord.GetEncoded().Length) : null,
            };
        }

        /// <summary>The signature of the data's hash as r||s, each as long as a coordinate (IEEE P1363), like the framework's.</summary>
        public byte[] SignData(byte[] data, HashAlgorithmName hashAlgorithm)
        {
            byte[] hash;
            using (HashAlgorithm h = HashAlgorithm.Create(hashAlgorithm.Name)) hash = h.ComputeHash(data);
            var signer = new ECDsaSigner(new HMacDsaKCalculator(new Sha256Digest()));
            signer.Init(true, _priv);
            Org.BouncyCastle.Math.BigInteger[] rs = signer.GenerateSignature(hash);
            int n = (_priv.Parameters.N.BitLength + 7) / 8;
            var sig = new byte[2 * n];
            Array.Copy(Fixed(rs[0], n), 0, sig, 0, n);
            Array.Copy(Fixed(rs[1], n), 0, sig, n, n);
            return sig;
        }

        static byte[] Fixed(Org.BouncyCastle.Math.BigInteger v, int n)
        {
            byte[] b = v.ToByteArrayUnsigned();
            var r = new byte[n];
            Array.Copy(b, 0, r, n - b.Length, b.Length);
            return r;
        }

        public void Dispose() { }
    }
}
