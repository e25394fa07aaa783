/*
 * Tags a validation item with the rule that produced it; Other is the first value, so an item made
 * with the empty constructor has Operation Other until set.
 */
namespace Pelranex.ICPBravo.util.validation
{
    /// <summary>
    /// Operação ou regra que gerou um item de validação.
    /// </summary>
    public enum Operation
    {
        Other,
        Validation,
        Invalid,
        Expired,
        NotYetValid,
        Revoked,
        RootNotTrusted,
        IssuerNotFound,
        InvalidSignature,
        DigitalSignatureSupport,
        KeyUsage,
        ExtensionNotFound,
        ExtensionAditional,
        CrlNotAvaliable,
        AttributeNotFound,
        AttributeNowAllowed,
        ObjectNotFound,
        PrivateKeyNotFound,
        InvalidPassword,
        MissingAuthElement
    }
}
