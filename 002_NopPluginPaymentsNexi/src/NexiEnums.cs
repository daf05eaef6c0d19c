/*
 * Enumerations for licence state, card brand and capture mode; TransactMode is stored as the
 * CaptureType setting and edited as an int.
 */
namespace Nop.Plugin.Payments.Nexi
{
	public enum LicType
    {

        Full = 0,
        Trial = 1,
        Demo = 2,
        Free = 3,
        Error = 4
    };

    public enum PaymentType
    {
        Visa = 0,
        VisaElectron =1,
        MasterCard = 2,
        Maestro = 3
    }

    public enum TransactMode
    {
        Implicit = 0,
        Explicit = 1
    }
}
