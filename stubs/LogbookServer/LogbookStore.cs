// Stand-in for the logbook web service's data: a small in-memory store loaded from Data/seed.json.
// It keeps users, tokens, facilities and everything the app posts for the run of the server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Audit;
using TorleMex.Mobile.Model.Document;
using TorleMex.Mobile.Model.Mapping;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using ActionPlan = TorleMex.Mobile.Model.ActionPlans.ActionPlan;
using ActionPlanDetail = TorleMex.Mobile.Model.V3.ActionPlan.ActionPlanDetail;
using Partner = TorleMex.Mobile.Model.Partner.Partner;

namespace LogbookServer
{
    /// <summary>
    /// The question groups a new audit of one audit type starts from.
    /// </summary>
    public class AuditTemplate
    {
        public Guid AuditTypeId { get; set; }
        public List<QuestionGroup> QuestionGroups { get; set; }
    }

    /// <summary>
    /// Everything the app's screens show for one facility.
    /// </summary>
    public class FacilityData
    {
        public Location Location { get; set; }
        public PestActivity PestActivity { get; set; }
        public List<DeviceThresholds> DeviceThresholds { get; set; }
        public List<AuditWrapper> Audits { get; set; }
        public List<AuditWrapper> Assessments { get; set; }
        public ApplicationDetail Applications { get; set; }
        public List<DeviceCondition> DeviceConditions { get; set; }
        public List<SiteCondition> SiteConditions { get; set; }
        public Dictionary<Guid, List<ConditionImage>> ConditionImages { get; set; }
        public List<FacilityServiceRequest> ServiceRequests { get; set; }
        public List<ServiceRequestDetailV2> ServiceRequestDetails { get; set; }
        public List<ActionPlan> ActionPlans { get; set; }
        public List<ActionPlanDetail> ActionPlanDetails { get; set; }
        public List<ClientPestSighting> ClientPestSightings { get; set; }
        public List<ProgramDocument> ProgramDocuments { get; set; }
        public List<LocationDocument> LocationDocuments { get; set; }
        public List<FacilityChemicalDocument> ChemicalDocuments { get; set; }
        public List<EmployeeDocument> EmployeeDocuments { get; set; }
        public List<DeviceType> DeviceTypes { get; set; }
        public MapHierarchy MapHierarchy { get; set; }
        public List<MapDevice> UnmappedDevices { get; set; }
    }

    /// <summary>
    /// The shape of Data/seed.json. Its dates are moved by whole months so that SeedDate's month
    /// becomes the current month.
    /// </summary>
    public class SeedData
    {
        public DateTime SeedDate { get; set; }
        public Versions Versions { get; set; }
        public List<UserDetail> Users { get; set; }
        public List<Partner> Partners { get; set; }
        public List<AuditTemplate> AuditTemplates { get; set; }
        public List<FacilityData> Facilities { get; set; }
    }

    public class LogbookStore
    {
        public readonly object Sync = new object();
        public string DataFolder { get; private set; }
        public SeedData Data { get; private set; }
        public List<Dictionary<string, string>> ErrorLog { get; } = new List<Dictionary<string, string>>();

        readonly Dictionary<string, UserDetail> _tokens = new Dictionary<string, UserDetail>();
        readonly Dictionary<string, UserDetail> _sessions = new Dictionary<string, UserDetail>();

        static readonly JsonSerializerSettings OutSettings = new JsonSerializerSettings
        {
            // Nulls are left out: some model setters (AuditWrapper.SelectedPartner) throw on null.
            NullValueHandling = NullValueHandling.Ignore
        };

        static readonly JsonSerializerSettings InSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = true
        };

        public LogbookStore(string dataFolder)
        {
            DataFolder = dataFolder;
            var root = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "seed.json")));
            var seedDate = root.Value<DateTime>("SeedDate");
            var now = DateTime.Now;
            int months = (now.Year - seedDate.Year) * 12 + now.Month - seedDate.Month;
            if (months != 0)
                ShiftDates(root, months);
            var loader = JsonSerializer.Create(new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error });
            Data = root.ToObject<SeedData>(loader);
        }

        static void ShiftDates(JContainer token, int months)
        {
            foreach (var value in token.DescendantsAndSelf().OfType<JValue>().Where(v => v.Type == JTokenType.Date).ToList())
                value.Value = ((DateTime)value.Value).AddMonths(months);
        }

        #region JSON and hashes

        public static string Serialize(object data)
        {
            return JsonConvert.SerializeObject(data, OutSettings);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, InSettings);
        }

        public static T Clone<T>(T data)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(data, OutSettings), InSettings);
        }

        public static string Hash(string body)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(body)));
        }

        #endregion

        #region Users, sessions and tokens

        public UserDetail FindUser(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return null;
            return Data.Users.FirstOrDefault(u => string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public string SignIn(string email, string password, string accepted)
        {
            lock (Sync)
            {
                var user = FindUser(email);
                if (user == null || user.Password != password)
                    return null;
                user.AppRightsAccepted = true;
                user.AppRightsAcceptedOn = FormBinder.ParseDate(accepted) ?? DateTime.UtcNow;
                var session = NewSecret();
                _sessions[session] = user;
                return session;
            }
        }

        public void SignOut(string session)
        {
            lock (Sync)
            {
                if (session != null)
                    _sessions.Remove(session);
            }
        }

        public string NewToken(string session)
        {
            lock (Sync)
            {
                UserDetail user;
                if (session == null || !_sessions.TryGetValue(session, out user))
                    return null;
                var token = NewSecret();
                _tokens[token] = user;
                return token;
            }
        }

        public UserDetail UserForToken(string token)
        {
            lock (Sync)
            {
                UserDetail user;
                if (token != null && _tokens.TryGetValue(token, out user))
                    return user;
                return null;
            }
        }

        static string NewSecret()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        }

        public UserDetail Profile(UserDetail user)
        {
            var copy = Clone(user);
            copy.Password = null;
            return copy;
        }

        #endregion

        #region Reads

        public FacilityData Facility(Guid id)
        {
            return Data.Facilities.FirstOrDefault(f => f.Location.Id == id);
        }

        public List<Location> Search(string name, string city, string zip, string state, string number)
        {
            Func<string, string, bool> match = (field, wanted) =>
                string.IsNullOrWhiteSpace(wanted) || (field ?? "").IndexOf(wanted.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
            return Data.Facilities.Select(f => f.Location)
                .Where(l => match(l.Name, name) && match(l.City, city) && match(l.Zip, zip) && match(l.Number, number)
                    && (string.IsNullOrWhiteSpace(state) || string.Equals(l.State, state.Trim(), StringComparison.OrdinalIgnoreCase)))
                .Take(500).ToList();
        }

        /// <summary>
        /// A new audit built from the audit type's template, with empty answers.
        /// </summary>
        public AuditWrapper NewAudit(FacilityData facility, Guid auditTypeId, UserDetail user)
        {
            var type = Data.Users.SelectMany(u => u.AuditTypes ?? new List<AuditType>()).FirstOrDefault(t => t.Id == auditTypeId);
            var template = Data.AuditTemplates.FirstOrDefault(t => t.AuditTypeId == auditTypeId);
            if (type == null || template == null)
                return null;
            var groups = Clone(template.QuestionGroups);
            foreach (var question in groups.SelectMany(g => g.Questions))
                question.Answer = new Answer();
            var id = Guid.NewGuid();
            return new AuditWrapper
            {
                Id = id,
                AuditDetail = new AuditDetail
                {
                    Id = id,
                    AuditType = type.Name,
                    AuditTypeId = type.Id,
                    AuditorId = user.Id,
                    AuditorName = user.FirstName + " " + user.LastName,
                    AuditDate = DateTime.UtcNow,
                    CreatedDate = DateTime.UtcNow
                },
                Facility = facility.Location,
                QuestionGroups = groups,
                Partners = Clone(Data.Partners)
            };
        }

        public List<ActionPlan> ActionPlans(FacilityData facility)
        {
            foreach (var plan in facility.ActionPlans)
            {
                var details = facility.ActionPlanDetails.Where(d => d.ActionPlanId == plan.Id).ToList();
                plan.AllItemsComplete = details.Count > 0 && details.All(d => d.IsComplete);
            }
            return facility.ActionPlans;
        }

        public List<ActionPlanDetail> ActionPlanDetails(Guid actionPlanId)
        {
            var facility = Data.Facilities.FirstOrDefault(f => f.ActionPlans.Any(p => p.Id == actionPlanId));
            if (facility == null)
                return null;
            return facility.ActionPlanDetails.Where(d => d.ActionPlanId == actionPlanId).ToList();
        }

        public ServiceRequestDetailV2 ServiceRequestDetail(FacilityData facility, Guid requestId)
        {
            return facility.ServiceRequestDetails.FirstOrDefault(d => d.Id == requestId)
                ?? facility.ServiceRequestDetails.FirstOrDefault(d => d.ParentId == requestId);
        }

        /// <summary>
        /// The live map; its history entries are listed without their saved maps.
        /// </summary>
        public MapHierarchy MapHierarchy(FacilityData facility)
        {
            var map = facility.MapHierarchy;
            return new MapHierarchy
            {
                Hierarchy = map.Hierarchy,
                Location = map.Location,
                History = (map.History ?? new List<MapHistory>()).Select(h => new MapHistory
                {
                    Id = h.Id,
                    FacilityId = h.FacilityId,
                    MapDate = h.MapDate,
                    ReviewerName = h.ReviewerName,
                    ReviewerSignature = h.ReviewerSignature
                }).ToList()
            };
        }

        public MapHierarchy MapVersion(string historyId)
        {
            foreach (var facility in Data.Facilities)
            {
                var history = (facility.MapHierarchy.History ?? new List<MapHistory>()).FirstOrDefault(h => h.Id == historyId);
                if (history != null)
                    return new MapHierarchy { Hierarchy = history.MapDetail, Location = facility.MapHierarchy.Location };
            }
            return null;
        }

        public List<ConditionImage> ConditionImages(Guid conditionId, string baseUri)
        {
            foreach (var facility in Data.Facilities)
            {
                List<ConditionImage> images;
                if (facility.ConditionImages != null && facility.ConditionImages.TryGetValue(conditionId, out images))
                {
                    return images.Select(i => new ConditionImage
                    {
                        FileName = i.FileName,
                        DocumentId = i.DocumentId,
                        Link = baseUri + "files/images/" + Uri.EscapeDataString(i.FileName),
                        Expires = DateTime.UtcNow.AddHours(1).ToString("o"),
                        Date = i.Date
                    }).ToList();
                }
            }
            return Data.Facilities.Any(f => f.DeviceConditions.Any(c => c.Id == conditionId) || f.SiteConditions.Any(c => c.Id == conditionId))
                ? new List<ConditionImage>() : null;
        }

        /// <summary>
        /// The file name of a facility's document of the given kind, or null.
        /// </summary>
        public string DocumentFile(FacilityData facility, Guid documentId, string docType)
        {
            switch (docType)
            {
                case "Program": return facility.ProgramDocuments.Where(d => d.Id == documentId).Select(d => d.FileName).FirstOrDefault();
                case "Location": return facility.LocationDocuments.Where(d => d.Id == documentId).Select(d => d.FileName).FirstOrDefault();
                case "Chemical": return facility.ChemicalDocuments.Where(d => d.Id == documentId).Select(d => d.FileName).FirstOrDefault();
                case "Employee": return facility.EmployeeDocuments.Where(d => d.Id == documentId).Select(d => d.FileName).FirstOrDefault();
            }
            return null;
        }

        public string FilePath(string folder, string fileName)
        {
            var path = Path.Combine(DataFolder, folder, Path.GetFileName(fileName));
            return File.Exists(path) ? path : null;
        }

        #endregion

        #region Writes (each returns false when the thing it changes is unknown)

        public bool AddConditionComment(ConditionComment comment)
        {
            if (comment.Id == Guid.Empty)
                comment.Id = Guid.NewGuid();
            foreach (var facility in Data.Facilities)
            {
                var device = facility.DeviceConditions.FirstOrDefault(c => c.Id == comment.ConditionId);
                if (device != null)
                {
                    (device.Comments ?? (device.Comments = new List<ConditionComment>())).Add(comment);
                    return true;
                }
                var site = facility.SiteConditions.FirstOrDefault(c => c.Id == comment.ConditionId);
                if (site != null)
                {
                    (site.Comments ?? (site.Comments = new List<ConditionComment>())).Add(comment);
                    return true;
                }
            }
            return false;
        }

        public bool AddAudit(AuditWrapper audit)
        {
            var facility = audit.Facility == null ? null : Facility(audit.Facility.Id);
            if (facility == null || audit.AuditDetail == null)
                return false;
            audit.Completed = true;
            audit.NoUploadReason = null;
            audit.ShowReason = false;
            facility.Audits.RemoveAll(a => a.Id == audit.Id);
            facility.Audits.Add(audit);
            return true;
        }

        public bool CompletePlan(ActionPlan posted)
        {
            var plan = Data.Facilities.SelectMany(f => f.ActionPlans).FirstOrDefault(p => p.Id == posted.Id);
            if (plan == null)
                return false;
            plan.IsComplete = posted.IsComplete ?? true;
            plan.IsResolved = posted.IsResolved ?? true;
            plan.CompletedBy = posted.CompletedBy;
            plan.CompletedByName = posted.CompletedByName;
            plan.CompletedDate = posted.CompletedDate ?? DateTime.Now;
            plan.CompletionNotes = posted.CompletionNotes;
            return true;
        }

        public bool CompleteItem(ActionPlanDetail posted)
        {
            var item = Data.Facilities.SelectMany(f => f.ActionPlanDetails).FirstOrDefault(d => d.Id == posted.Id);
            if (item == null)
                return false;
            item.IsComplete = posted.IsComplete;
            item.CompletedDate = posted.CompletedDate ?? DateTime.Now;
            item.CompletedByUserId = posted.CompletedByUserId;
            item.CompletedByName = posted.CompletedByName;
            item.CompletionNotes = posted.CompletionNotes;
            return true;
        }

        public bool AddItemNote(TorleMex.Mobile.Model.ActionPlans.ActionPlanNote note)
        {
            var item = Data.Facilities.SelectMany(f => f.ActionPlanDetails).FirstOrDefault(d => d.Id == note.ActionPlanDetailId);
            if (item == null)
                return false;
            if (note.Id == Guid.Empty)
                note.Id = Guid.NewGuid();
            (item.ActionPlanNotes ?? (item.ActionPlanNotes = new List<TorleMex.Mobile.Model.ActionPlans.ActionPlanNote>())).Add(note);
            return true;
        }

        public bool AddPlanNote(TorleMex.Mobile.Model.ActionPlan.ActionPlan_PlanNote note)
        {
            var plan = Data.Facilities.SelectMany(f => f.ActionPlans).FirstOrDefault(p => p.Id == note.ActionPlanId);
            if (plan == null)
                return false;
            if (note.Id == Guid.Empty)
                note.Id = Guid.NewGuid();
            (plan.ActionPlan_PlanNote ?? (plan.ActionPlan_PlanNote = new List<TorleMex.Mobile.Model.ActionPlan.ActionPlan_PlanNote>())).Add(note);
            return true;
        }

        public bool AddSighting(ClientPestSighting sighting)
        {
            var facility = Facility(sighting.FacilityId);
            if (facility == null)
                return false;
            if (sighting.Id == Guid.Empty)
                sighting.Id = Guid.NewGuid();
            facility.ClientPestSightings.RemoveAll(s => s.Id == sighting.Id);
            facility.ClientPestSightings.Add(sighting);
            return true;
        }

        /// <summary>
        /// Moves a placed device, or places an unmapped one in its area.
        /// </summary>
        public bool SaveDeviceLocation(DeviceLocation posted)
        {
            var facility = Facility(posted.FacilityId);
            if (facility == null)
                return false;
            var hierarchy = facility.MapHierarchy.Hierarchy;
            var point = posted.Geometry != null && posted.Geometry.Points != null && posted.Geometry.Points.Count > 0 ? posted.Geometry.Points[0] : null;
            var placed = AllAreas(hierarchy).SelectMany(a => a.Devices ?? new List<DeviceLocation>())
                .FirstOrDefault(d => d.Id == posted.Id || d.DeviceId == posted.DeviceId);
            if (placed != null)
            {
                placed.Geometry = posted.Geometry;
            }
            else
            {
                var area = AllAreas(hierarchy).FirstOrDefault(a => a.Id == posted.ParentId)
                    ?? AllAreas(hierarchy).LastOrDefault(a => a.SiteIds != null && a.SiteIds.Contains(posted.SiteId));
                if (area == null)
                    return false;
                var threshold = facility.DeviceThresholds.FirstOrDefault(t => t.Id == posted.DeviceId);
                if (threshold != null)
                    CopyThresholds(threshold, posted);
                (area.Devices ?? (area.Devices = new List<DeviceLocation>())).Add(posted);
                placed = posted;
            }
            if (point != null)
            {
                placed.Latitude = Math.Round(point.X, 6);
                placed.Longitude = Math.Round(point.Y, 6);
            }
            facility.UnmappedDevices.RemoveAll(d => d.Id == posted.DeviceId);
            return true;
        }

        public bool SetThreshold(DeviceThresholds posted)
        {
            var facility = FacilityOfDevice(posted.Id);
            if (facility == null)
                return false;
            facility.DeviceThresholds.RemoveAll(t => t.Id == posted.Id);
            facility.DeviceThresholds.Add(posted);
            foreach (var device in AllAreas(facility.MapHierarchy.Hierarchy).SelectMany(a => a.Devices ?? new List<DeviceLocation>()).Where(d => d.DeviceId == posted.Id))
                CopyThresholds(posted, device);
            return true;
        }

        public bool SetExpiration(MapDevice posted)
        {
            var facility = FacilityOfDevice(posted.Id);
            if (facility == null)
                return false;
            foreach (var device in AllAreas(facility.MapHierarchy.Hierarchy).SelectMany(a => a.Devices ?? new List<DeviceLocation>()).Where(d => d.DeviceId == posted.Id))
                device.ExpirationDate = posted.ExpirationDate;
            foreach (var device in facility.UnmappedDevices.Where(d => d.Id == posted.Id))
                device.ExpirationDate = posted.ExpirationDate;
            return true;
        }

        public bool RemoveFromMap(MapDevice posted)
        {
            var facility = FacilityOfDevice(posted.Id);
            if (facility == null)
                return false;
            foreach (var area in AllAreas(facility.MapHierarchy.Hierarchy))
                if (area.Devices != null)
                    area.Devices.RemoveAll(d => d.DeviceId == posted.Id);
            posted.ExpirationDate = null;
            facility.UnmappedDevices.RemoveAll(d => d.Id == posted.Id);
            facility.UnmappedDevices.Add(posted);
            return true;
        }

        /// <summary>
        /// A signed review: the current map is kept as a new map version.
        /// </summary>
        public MapHistory AddMapHistory(MapHistory posted)
        {
            var facility = Facility(posted.FacilityId);
            if (facility == null)
                return null;
            var history = new MapHistory
            {
                Id = Guid.NewGuid().ToString(),
                FacilityId = posted.FacilityId,
                MapDate = posted.MapDate == default(DateTime) ? DateTime.Now : posted.MapDate,
                ReviewerName = posted.ReviewerName,
                ReviewerSignature = posted.ReviewerSignature,
                MapDetail = Clone(facility.MapHierarchy.Hierarchy)
            };
            (facility.MapHierarchy.History ?? (facility.MapHierarchy.History = new List<MapHistory>())).Add(history);
            return history;
        }

        FacilityData FacilityOfDevice(Guid deviceId)
        {
            return Data.Facilities.FirstOrDefault(f =>
                f.UnmappedDevices.Any(d => d.Id == deviceId)
                || f.DeviceThresholds.Any(t => t.Id == deviceId)
                || AllAreas(f.MapHierarchy.Hierarchy).Any(a => a.Devices != null && a.Devices.Any(d => d.DeviceId == deviceId)));
        }

        static IEnumerable<AreaItem> AllAreas(IEnumerable<AreaItem> areas)
        {
            foreach (var area in areas ?? Enumerable.Empty<AreaItem>())
            {
                yield return area;
                foreach (var child in AllAreas(area.Children))
                    yield return child;
            }
        }

        static void CopyThresholds(DeviceThresholds from, DeviceLocation to)
        {
            to.VisitCatchThreshold = from.VisitCatchThreshold;
            to.VisitSightingThreshold = from.VisitSightingThreshold;
            to.VisitEvidenceThreshold = from.VisitEvidenceThreshold;
            to.MonthlyCatchThreshold = from.MonthlyCatchThreshold;
            to.MonthlySightingThreshold = from.MonthlySightingThreshold;
            to.MonthlyEvidenceThreshold = from.MonthlyEvidenceThreshold;
        }

        #endregion
    }

    /// <summary>
    /// Reads the app's form posts: every field is a property's ToString() in the device's culture,
    /// so values are parsed leniently and unknown or unreadable fields are skipped.
    /// </summary>
    public static class FormBinder
    {
        static readonly CultureInfo[] Cultures =
        {
            CultureInfo.InvariantCulture, CultureInfo.CurrentCulture, new CultureInfo("en-US"), new CultureInfo("en-GB"),
            new CultureInfo("de-DE"), new CultureInfo("fr-FR")
        };

        public static T Bind<T>(IEnumerable<KeyValuePair<string, string>> fields) where T : new()
        {
            var obj = new T();
            foreach (var field in fields)
            {
                var prop = typeof(T).GetProperty(field.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (prop == null || !prop.CanWrite)
                    continue;
                object value;
                if (TryConvert(field.Value, prop.PropertyType, out value))
                {
                    try { prop.SetValue(obj, value); } catch { }
                }
            }
            return obj;
        }

        static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            var inner = Nullable.GetUnderlyingType(type);
            if (inner != null)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return true;
                type = inner;
            }
            if (type == typeof(string)) { value = text; return true; }
            if (text == null) return false;
            text = text.Trim();
            if (type == typeof(Guid)) { Guid g; if (Guid.TryParse(text, out g)) { value = g; return true; } return false; }
            if (type == typeof(bool))
            {
                bool b;
                if (bool.TryParse(text, out b)) { value = b; return true; }
                if (text == "1" || text.Equals("on", StringComparison.OrdinalIgnoreCase)) { value = true; return true; }
                if (text == "0" || text.Equals("off", StringComparison.OrdinalIgnoreCase)) { value = false; return true; }
                return false;
            }
            if (type == typeof(DateTime)) { var d = ParseDate(text); value = d; return d != null; }
            if (type.IsEnum) { try { value = Enum.Parse(type, text, true); return true; } catch { return false; } }
            if (type == typeof(int) || type == typeof(long) || type == typeof(decimal) || type == typeof(double) || type == typeof(float) || type == typeof(short))
            {
                foreach (var culture in Cultures)
                {
                    decimal number;
                    if (decimal.TryParse(text, NumberStyles.Any, culture, out number))
                    {
                        try { value = Convert.ChangeType(number, type, CultureInfo.InvariantCulture); return true; } catch { return false; }
                    }
                }
            }
            return false;
        }

        public static DateTime? ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            DateTime d;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d))
                return d;
            foreach (var culture in Cultures)
                if (DateTime.TryParse(text, culture, DateTimeStyles.None, out d))
                    return d;
            return null;
        }
    }
}
