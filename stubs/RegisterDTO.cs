// Stand-in for the platform's registration record (NovelDBDefine): the patient and the check
// (examination) as registered at the workstation, with the members the acquisition library reads.
using System;

namespace NovelDBDefine.DTO.Scan
{
    public class RegisterDTO
    {
        public PatientDTO Patient = new PatientDTO();
        public CheckInfoDTO CheckInfo = new CheckInfoDTO();

        public class PatientDTO
        {
            public string PatientName;
            public string PatientID;
            public DateTime Birthday;
            public string Sex;
            public string EthnicGroup;
            public string Comments;
            /// <summary>Other names, separated by commas.</summary>
            public string OtherNames;
            public bool IdentityRemoved;
        }

        public class CheckInfoDTO
        {
            public string ProtocolName;
            public string PatientAge;
            /// <summary>Height in centimetres.</summary>
            public string PatientSize;
            /// <summary>Weight in kilograms.</summary>
            public string PatientWeight;
            public string AccessionNumber;
            public string DiagnosticianName;
            public string CheckDescription;
            /// <summary>Requesting doctors, separated by commas.</summary>
            public string ApplyDoctorName;
            public string StudyUID;
            public string StudyID;
        }
    }
}
