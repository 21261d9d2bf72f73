/*
 * Holds one employee record as plain properties, with AccessType an int and Dob a string rather
 * than a date. Its namespace is ViewModel, singular, not ViewModels.
 */
namespace PelraVel.ViewModel
{
    public class SyleroEmployees
    {
        public int Id { get; set; }
        public int AccessType { get; set; }
        public string EmployeeName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Department { get; set; }
        public string Mobile { get; set; }
        public string Dob { get; set; }
        public string Designation { get; set; }
        public string Address { get; set; }
        public string PhotoPath { get; set; }
    }
}
