/*
 * Holds the client's and technician's names and the technician number, plus three string fields
 * for PestPac signatures, so any signature data is carried as text.
 */
namespace TorleMex.Mobile.Model.Mobile
{
    public class Signature
    {
        public string ClientFirstName { get; set; }
        public string ClientLastName { get; set; }
        public string TechnicianName { get; set; }
        public string TechnicianNumber { get; set; }
        public string PestPacClientName { get; set; }
        public string PestPacTechSignature { get; set; }
        public string PestPacClientSignature { get; set; }
    }
}
