/*
 * A title and subtitle pair linked back to an object by ObjectId.
 */
using System;

namespace TorleMex.Mobile.Model.TableView
{
    public class TitleSubTitleModel
    {
        public Guid ObjectId { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
    }
}
