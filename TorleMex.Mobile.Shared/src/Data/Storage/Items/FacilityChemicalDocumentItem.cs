namespace TorleMex.Mobile.Shared.Data.Storage.Items
{
    /// <summary>
    /// A facility's chemical documents and safety data sheets (List&lt;FacilityChemicalDocument&gt;).
    /// </summary>
    public class FacilityChemicalDocumentItem : DbStorageBase
    {
        public override string DataType
        {
            get { return "FacilityChemicalDocument"; }
        }

        public override string Route
        {
            get { return "api/DocumentV1/Chemical?facilityId=facilityId"; }
        }
    }
}
