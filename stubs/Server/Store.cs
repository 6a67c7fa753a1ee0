// The backend stand-in's data: loaded from the seed JSON, kept in memory, changed by what the apps submit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Server
{
    public class Company
    {
        public string No;
        public string Name;
        public Guid Id;
        public bool RequireAuthorizeCodeToModify;
    }

    public class Employee
    {
        public string CompanyNo = "";
        public string No;
        public string Name;
        public string Password;
        public string CardNo;
        public string Type;
        public string Workgroup;
        public string BleNo = "";
        public Guid Id = Guid.NewGuid();
        public Dictionary<string, string> Rights = new Dictionary<string, string>();
        public string QCPrinterAddress = "";
        public string PushBrand = "";
        /// <summary>The push token the employee's phone last sent, and its brand.</summary>
        public string PushToken = "";
        public string PhoneBrand = "";
    }

    public partial class Store
    {
        public string ServiceVersion = "1.8";
        public List<Company> Companies = new List<Company>();
        public List<Employee> Employees = new List<Employee>();
        /// <summary>User tokens handed out, to the employee they stand for.</summary>
        [JsonIgnore] public readonly Dictionary<Guid, Employee> Tokens = new Dictionary<Guid, Employee>();
        /// <summary>The names of the calls answered, in order.</summary>
        [JsonIgnore] public readonly List<string> Calls = new List<string>();
        /// <summary>The employee each device last logged in as.</summary>
        [JsonIgnore] public readonly Dictionary<string, Employee> Devices = new Dictionary<string, Employee>();

        public static Store Load(string path)
        {
            return JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
        }

        public Company Company(string no) { return Companies.FirstOrDefault(c => c.No == (no ?? "")); }

        /// <summary>The employee a request names: by number, or else by the device's last login.</summary>
        public Employee Employee(string employeeNo, string deviceId)
        {
            if (!string.IsNullOrEmpty(deviceId) && Devices.TryGetValue(deviceId, out Employee e) && (string.IsNullOrEmpty(employeeNo) || e.No == employeeNo))
                return e;
            return string.IsNullOrEmpty(employeeNo) ? null : Employees.FirstOrDefault(x => x.No == employeeNo);
        }

        public Guid TokenFor(Employee employee)
        {
            var token = Tokens.FirstOrDefault(t => t.Value == employee).Key;
            if (token == Guid.Empty)
            {
                token = Guid.NewGuid();
                Tokens[token] = employee;
            }
            return token;
        }

        public Employee ByToken(string token)
        {
            return Guid.TryParse(token, out Guid g) && Tokens.TryGetValue(g, out Employee e) ? e : null;
        }
    }
}
