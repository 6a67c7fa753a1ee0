// The transport part of the backend stand-in's data: cars and stations of each company.
using System;
using System.Collections.Generic;

namespace Server
{
    public class Car
    {
        public string CompanyNo = "";
        public string CarNo;
        public Guid CarId = Guid.NewGuid();
        public decimal PayLoad;
    }

    public class Station
    {
        public string CompanyNo = "";
        public int StationId;
        public string StationName;
        public string StandardCamId = "";
        public string AssistantCamId = "";
        public string StandardGpsStr = "";
        public string AssistantGpsStr = "";
        public bool AllowPhoneCamReg;
    }

    public partial class Store
    {
        public List<Car> Cars = new List<Car>();
        public List<Station> Stations = new List<Station>();
    }
}
