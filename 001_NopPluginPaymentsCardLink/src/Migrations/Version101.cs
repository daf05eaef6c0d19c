/*
 * Registers a set of plugin locale resources as a database update migration. The constructor
 * receives the localization service, and Up writes every key/text pair to it in one call, blocking
 * until the asynchronous write finishes. The resources cover configuration field labels and hints,
 * the redirection notice shown before leaving for the bank page, and installment texts with format
 * placeholders. Nothing else in the schema is changed.
 */
using System.Collections.Generic;
using FluentMigrator;
using Nop.Data.Migrations;
using Nop.Services.Localization;

namespace Nop.Plugin.Payments.CardLink.Migrations;

/// <summary>
/// The timestamp string orders this migration against the others, and MigrationProcessType.Update
/// marks it as an update-type migration rather than an install-time one.
/// </summary>
[NopMigration("2022/07/10 11:00:11:2551770", "CardLink Add Installments steps", MigrationProcessType.Update)]
public class Version101 : AutoReversingMigration
{
    /// <summary>
    /// Injected through the constructor and used only in Up.
    /// </summary>
    private readonly ILocalizationService _localizationService;

    public Version101(ILocalizationService localizationService)
    {
        _localizationService = localizationService;
    }

    /// <summary>
    /// AddOrUpdateLocaleResourceAsync adds keys that are missing and overwrites the text of keys
    /// that already exist, so running this again resets any edited texts to these values. Wait()
    /// blocks because Up is synchronous, and any failure from the write surfaces here. Callers fill
    /// the placeholders by position, so installmentsTitle needs the installment count as argument 1
    /// and the amount as argument 0. The InstallmentsSteps hint describes steps written as
    /// "XXX,XX-YY" and joined with "|", where XXX,XX is a basket amount and YY a maximum
    /// installment count.
    /// </summary>
    public override void Up()
    {
        //Localization
        _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
        {
            ["Plugins.Payments.CardLink.Fields.PaymentMethodDescription"] = "Πληρωμή με πιστωτική ή χρεωστική κάρτα",
            ["Plugins.Payments.CardLink.Fields.AdditionalFee"] = "Πρόσθετο τελος",
            ["Plugins.Payments.CardLink.Fields.AdditionalFee.Hint"] = "Enter additional fee to charge your customers.",
            ["Plugins.Payments.CardLink.Fields.TransactMode"] = "After checkout mark payment as",
            ["Plugins.Payments.CardLink.Fields.TransactMode.Hint"] = "Specify transaction mode.",
            ["Plugins.Payments.CardLink.Fields.PaymentType"] = "Default Payment Card",
            ["Plugins.Payments.CardLink.Fields.PaymentType.Hint"] = "Specify Payment Card.",
            ["Plugins.Payments.CardLink.Fields.MerchantID"] = "MerchantID",
            ["Plugins.Payments.CardLink.Fields.MerchantID.Hint"] = "Unique Number That is Given to You From the Bank",
            ["Plugins.Payments.CardLink.Fields.ShopName"] = "ShopName",
            ["Plugins.Payments.CardLink.Fields.ShopName.Hint"] = "Unique Name For Your Shop",
            ["Plugins.Payments.CardLink.Fields.ConfirmationPwd"] = "Confirmation Password",
            ["Plugins.Payments.CardLink.Fields.ConfirmationPwd.Hint"] = "Unique Confirmation Passwords For Confirmation that the transaction is Done",
            ["Plugins.Payments.CardLink.Fields.SharedSecret"] = "SharedSecret Password",
            ["Plugins.Payments.CardLink.Fields.SharedSecret.Hint"] = "Unique SharedSecret Passwords",            
            ["Plugins.Payments.CardLink.Fields.RedirectionTip"] = "Τώρα θα σας μεταφέρουμε στον CardLink για να ολοκληρώσετε την συναλλαγή σας.<br/>Συμπληρώστε τα στοιχεία της πιστωτικής σας κάρτας , μετά το επόμενο βήμα.<br/>Η συναλλαγή αυτή θα γίνει μέσω ασφαλούς διασύνδεσης SSL και δεν διατρέχετε κανέναν κίνδυνο , γιατί η συμπλήρωση των στοιχείων της πιστωτικής σας κάρτας δεν γίνετε στον δικό μας server αλλά απ\u0092 ευθείας στον Server της τράπεζας.",
            ["Plugins.Payments.CardLink.Fields.BankURL"] = "Redirect URL",
            ["Plugins.Payments.CardLink.Fields.ActivationCode"] = "Κωδικός Ενεργοποίησης",
            ["Plugins.Payments.CardLink.Fields.ActivationCode.Hint"] = "Παρακαλώ εισάγετε τον κωδικός ενεργοποίησης για να λειτουργήσει η υπηρεσία/n Αν δεν διαθέτετε κωδικό καλέστε 2100000000/6900000000",
            ["Plugins.Payments.CardLink.Fields.InterestRate"] = "Ετιτόκιο",
            ["Plugins.Payments.CardLink.Fields.InterestRate.Hint"] = "Εισάγετε το ετιτόκιο αν οι δοσεις είναι με τόκο , ή βάλτε 0 για να είναι πάντα άτοκες",
            ["Plugins.Payments.CardLink.Info.InterestInfo"] = "Μπορείτε να ορίσετε τις {0} δόσεις απο εδώ : ",
            ["Plugins.Payments.CardLink.Info.installmentsTitle"] = "{1} δόσεις των {0}",
            ["Plugins.Payments.CardLink.Info.InterestFree"] = "άτοκες",
            ["Plugins.Payments.CardLink.Info.Interest"] = "έντοκες",
            ["Plugins.Payments.CardLink.Info.OneTime"] = "Εφάπαξ",
            ["Plugins.Payments.CardLink.Info.WithNoInstallments"] = "Χωρίς Δόσεις",
            ["Plugins.Payments.CardLink.Info.InstallmentsSteps"] = "Βήμα δόσεων",
            ["Plugins.Payments.CardLink.Info.MaxInstallments"] = "Μέχρι και {0} άτοκες δόσεις",
            ["Plugins.Payments.CardLink.Info.InstallmentsSteps.Hint"] = "Μπορείτε ανάλογα το ποσό του καλαθιού να ορίζετε το μέγιστο αριθμό δόσεων ως εξης : ΧΧΧ,ΧΧ-ΥΥ|ΧΧΧ,ΧΧ-ΥΥ όπου ΧΧΧ,ΧΧ το ποσό και YY οι μέγιστες δόσεις. Ο χαρακτήρας | ξεωρίζει τα βήματα"
        }).Wait();
    }
}
