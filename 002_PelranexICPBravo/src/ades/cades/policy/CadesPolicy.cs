/*
 * Defines the CAdES signature policy classes, of which only CadesBES has behaviour. For the
 * ForSignature purpose it lists the required and optional signed and unsigned attribute OIDs. It
 * also generates the content-type, message-digest and signing-certificate-v2 signed attributes.
 * Any other purpose gets empty lists and adds nothing. The remaining classes have only empty
 * constructors.
 */
using System.Collections.Generic;
using Pelranex.ICPBravo.ades.cades.attributes;
using Pelranex.ICPBravo.util;
using Pelranex.ICPBravo.cert.algorithms;
using Pelranex.ICPBravo.cert;


namespace Pelranex.ICPBravo.ades.cades.policy
{
	internal class CadesA
	{
		public CadesA()
		{
		}
	}
	
	public class CadesBES: Policy
	{
		public override List<BravoOid> GetMustSigned()
		{
			List<BravoOid> mustSigned = new List<BravoOid>();
			switch(this.Purpose)
			{
				case SignaturePurpose.ForSignature:
					mustSigned.Add(BravoOidBase.ContentType);
					mustSigned.Add(BravoOidBase.MessageDigest);
					mustSigned.Add(BravoOidBase.SigningCertificateV2);
					break;
			}
			return mustSigned;
		}
		
		public override List<BravoOid> GetOptionalSigned()
		{
			List<BravoOid> optionalSigned = new List<BravoOid>();
			switch(this.Purpose)
			{
				case SignaturePurpose.ForSignature:
					optionalSigned.Add(BravoOidBase.SigningTime);
					optionalSigned.Add(BravoOidBase.ContentHints);
					optionalSigned.Add(BravoOidBase.SignerLocation);
					optionalSigned.Add(BravoOidBase.SignerAttributes);
					optionalSigned.Add(BravoOidBase.ContentTimeStamp);
					break;
			}
			return optionalSigned;        
		}
        
        
        /// <summary>
        /// Appends to the existing SignedAttributes list, so a second call adds each attribute
        /// again. Returns the encoding of the whole list, which BravoSignerInfo then signs.
        /// </summary>
        public override byte[] GenSignedAttributes(byte[] content, DigestManager algorithm, BravoCertificate certificate)
		{
			switch(this.Purpose)
			{
				case SignaturePurpose.ForSignature:
					this.SignedAttributes.Add(new ContentType());
					// Hashes the raw content with the DigestManager passed in, which
					// BravoSignerInfo builds from SelectDigestAlgorithm.
					this.SignedAttributes.Add(new MessageDigestAttribute(algorithm.ComputeHash(content)));
					this.SignedAttributes.Add(new SigningCertificateV2Attribute(certificate));
					break;
			}
			return this.GetEncodedSignedAttributes();
		}

		/// <summary>
		/// No unsigned attribute is required for any purpose.
		/// </summary>
		public override List<BravoOid> GetMustUnsigned()
		{
			List<BravoOid> mustUnsigned = new List<BravoOid>();
			switch(this.Purpose)
			{
				case SignaturePurpose.ForSignature:
					break;
			}
			return mustUnsigned;
		}

		public override List<BravoOid> GetOptionalUnsigned()
		{
			List<BravoOid> optionalUnsigned = new List<BravoOid>();
			switch(this.Purpose)
			{
				case SignaturePurpose.ForSignature:
					optionalUnsigned.Add(BravoOidBase.CounterSignature);
					break;
			}
			return optionalUnsigned;
		}

		/// <summary>
		/// Adds nothing and only returns the current encoding of the unsigned list.
		/// </summary>
		public override byte[] GenUnsignedAttributes()
		{
			return this.GetEncodedUnsignedAttributes();
		}
	}
	
	internal class CadesC
	{
		public CadesC()
		{
		}
	}
	
	internal class CadesEPES
	{
		
		public CadesEPES()
		{
		}
	}
	
	internal class CadesLongType1
	{
		public CadesLongType1()
		{
		}
	}
	
	internal class CadesLongType2
	{
		public CadesLongType2()
		{
		}
	}
	
	internal class CadesT
	{
		public CadesT()
		{
		}
	}
	
	internal class CadesXLong
	{
		public CadesXLong()
		{
		}
	}
	
	internal class CadesXType1
	{
		public CadesXType1()
		{
		}
	}
	internal class CadesXType2
	{
		public CadesXType2()
		{
		}
	}
}
