/*
 * Defines the stored enumerations of the bank model and a certificate-value contract. Each enum
 * carries EnumOrderedMembers and names its SQL storage type and BaseStrings as resource holder in
 * EnumSqlType, with EnumMemberPosition numbers matching declaration order. The SQL types differ
 * per enum (short, byte or int) and match each enum's underlying type. IBkCertificatValue then
 * lists certificate fields, all settable except the raw bytes and Handle.
 */
using System;
using Valdera.Kernel.Core;
using System.Security.Cryptography;
using Valdera.Kernel.Collections;
using Sage.Shared.Core;

using BaseStrings = Eai.Services.BankEbics.Model.Bank.BkEBankBaseStrings;

namespace Eai.Services.BankEbics.Model.Bank
{
    #region ADDED

    #region ENUMERATION
    /// <summary>
    ///  Sens (Emission par défaut)
    /// </summary>
    [EnumOrderedMembers(true)]
    [EnumSqlType(typeof(short), ResourceManagerHolder = typeof(BaseStrings))]
    public enum BkETypeSens : short
    {
        /// <summary>
        /// First member with value 0, so an unset or default(BkETypeSens) is Emission, as the
        /// summary says.
        /// </summary>
        [EnumMemberPosition(0)]
        Emission,

        [EnumMemberPosition(1)]
        Reception,
    }

    /// <summary>
    ///  Type Certificat (Unknow par défaut)
    /// </summary>
    [EnumOrderedMembers(true)]
    [EnumSqlType(typeof(byte), ResourceManagerHolder = typeof(BaseStrings))]
    public enum BkETypeCertificat : byte
    {
        /// <summary>
        /// The explicit 0 makes Unknow the default value, and the later members keep values equal
        /// to their positions.
        /// </summary>
        [EnumMemberPosition(0)]
        Unknow = 0,  // Par défaut

        [EnumMemberPosition(1)]
        T = 1,

        [EnumMemberPosition(2)]
        D = 2,

        [EnumMemberPosition(3)]
        A = 3,

        [EnumMemberPosition(4)]
        B = 4,

        [EnumMemberPosition(5)]
        Bank = 5
    }
    /// <summary>
    /// Type de reference du parametre optionnel h003
    /// </summary>
    [EnumOrderedMembers(true)]
    [EnumSqlType(typeof(int), ResourceManagerHolder = typeof(BaseStrings))]
    public enum BkETypeParamOptionH003Reference
    {
        /// <summary>
        /// No underlying type is declared, so this enum is int, in line with its int SQL type.
        /// </summary>
        [EnumMemberPosition(0)]
        EnTable,

        [EnumMemberPosition(1)]
        Fichier
    }
    /// <summary>
    /// Type de relation du parametre optionnel h003
    /// </summary>
    [EnumOrderedMembers(true)]
    [EnumSqlType(typeof(int), ResourceManagerHolder = typeof(BaseStrings))]
    public enum BkETypeParamOptionH003Relation
    {
        [EnumMemberPosition(0)]
        ForBank,

        [EnumMemberPosition(1)]
        ForService
    }
    /// <summary>
    /// Type de valeur du parametre optionnel h003
    /// </summary>
    [EnumOrderedMembers(true)]
    [EnumSqlType(typeof(short), ResourceManagerHolder = typeof(BaseStrings))]
    public enum BkETypeParamOptionH003Valeur : short
    {
        [EnumMemberPosition(0)]
        String,

        [EnumMemberPosition(1)]
        BinaryEncode64
    }
    /// <summary>
    /// Type d'emission du service
    /// </summary>
    [EnumOrderedMembers(true)]
    [EnumSqlType(typeof(short), ResourceManagerHolder = typeof(BaseStrings))]
    public enum BkETypePhaseRequete : short
    {
        [EnumMemberPosition(0)]
        FromBanque,

        [EnumMemberPosition(1)]
        FromTransfert
    }
    #endregion ENUMERATION
    #endregion ADDED
}

namespace Eai.Services.BankEbics.Model.Bank
{
    /// <summary>
    /// Certificat and Handle are getter-only, so the raw bytes and handle come from the
    /// implementation while the descriptive fields can be set.
    /// </summary>
    public interface IBkCertificatValue
    {
        byte[] Certificat { get; }
        String Store { get; set; }
        Boolean HasPrivateKey { get; set; }
        String Issuer { get; set; }
        DateTime NotBefore { get; set; }
        DateTime NotAfter { get; set; }
        String SerialNumber { get; set; }
        String Subject { get; set; }
        String SignatureAlgorithm { get; set; }
        Int32 Version { get; set; }
        String Handle { get; }
    }
}
