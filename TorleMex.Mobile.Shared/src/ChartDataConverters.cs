/*
 * Turns lists of pest finds, sightings and evidence records into chart-ready objects: pie data per
 * pest group, and stacked monthly bar data per pest group or per device type. The pie and bar
 * builders each come in three near-identical copies, one per record type; finds and sightings add
 * up Quantity, while evidence counts records. When a site id is given, totals take in that site
 * plus every descendant site, found by following ParentSiteId links through recursive helpers;
 * Guid.Empty means every record regardless of site. Visit-threshold activity is derived from finds
 * by GetPerVisitPestFindThresholdActivity and can then be charted by month through
 * CreateVisitThresholdBarChartData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Mobile;

namespace TorleMex.Mobile.Shared
{
    /// <summary>
    /// Holds no state: every method works only on its arguments, so the public methods can be
    /// called in any order.
    /// </summary>
    public static class ChartDataConverters
    {
        /// <summary>
        /// Builds one PestPieChartData per pest group, each holding one slice per pest whose total
        /// is above zero. Groups left with no slices are dropped, so an empty input gives an empty
        /// list. Group and pest names come from all records, not just the chosen site's; the zero
        /// checks then remove what the site tree did not record.
        /// </summary>
        public static List<PestPieChartData> CreatePestFindPieChartData(List<PestFind> pestFinds, Guid siteId)
        {
            var converted = new List<PestPieChartData>();

            //For currentSite we want to get all the PestGroups to start, ignoring the sites for now
            var groupList = pestFinds.Select(p => p.PestGroup).Distinct().ToList();

            var childSiteIds = new List<Guid>();

            //Now for each PestGroup create a pie chart for each pest name. 
            if (siteId != Guid.Empty)
            {
                // Site-scoped branch: a slice's value is the site's own Quantity plus that of each
                // child site and its descendants. For example, site A with 3 rats and a child B
                // with 2 rats gives Rats = 5.
                foreach (var group in groupList)
                {
                    //Create a PestPieChartData per PestGroup
                    var groupData = new PestPieChartData()
                    {
                        PestGroup = group,
                        PieChartData = new List<PieChartData>()
                    };

                    // Pests are taken from the whole group across all sites, so a pest seen only
                    // outside the chosen site tree still gets a slice built; the zero check below
                    // then drops it.
                    var pests = pestFinds.Where(n => n.PestGroup == group).Select(pf => pf.Pest).Distinct();

                    foreach (var pest in pests)
                    {
                        //Create a PieChartData for each, this will be the PieChartData for each PestGroup
                        var ctrlptType = new PieChartData()
                        {
                            Label = pest,
                            LongLabel = pest,
                            Value = pestFinds.Where(grp => grp.PestGroup == group && grp.Pest == pest && grp.SiteId == siteId).Sum(i => i.Quantity),
                        };
                       
                        //Get a distinct list of all child site ids
                        if (pestFinds.Where(grp => grp.PestGroup == group && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList().Count > 0)
                        {
                             // Child sites are those whose records in this group name the chosen
                             // site as ParentSiteId, and the helper walks further down from each
                             // for the same pest. A child site whose records are all in other
                             // groups is not reached from here.
                             foreach (var childSiteId in pestFinds.Where(grp => grp.PestGroup == group && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList())
                            {
                                // Each child's whole subtree total is added on top of the site's
                                // own total already stored in Value.
                                ctrlptType.Value += ChildSitePestFindPieChartData(pestFinds, childSiteId, ctrlptType, group, pest);
                            }
                        }
                        // Zero totals are left out, so the pie never shows an empty slice.
                        if (ctrlptType.Value > 0)
                        {
                            //Add the PestPieChartData to the PestGroup
                            groupData.PieChartData.Add(ctrlptType);
                        }
                        
                    }

                    // A group whose every pest totalled zero within the site tree is omitted
                    // entirely rather than returned with an empty slice list.
                    if (groupData.PieChartData.Count > 0)
                    {
                        converted.Add(groupData);
                    }
                }
            }
            else
            {
                // Guid.Empty branch: there is no site filter and no recursion, so each slice is
                // the Quantity sum of every record for that group and pest.
                foreach (var group in groupList)
                {
                    //Create a PestPieChartData per PestGroup
                    var groupData = new PestPieChartData()
                    {
                        PestGroup = group,
                        PieChartData = new List<PieChartData>()
                    };

                    var pests = pestFinds.Where(n => n.PestGroup == group).Select(pf => pf.Pest).Distinct();

                    foreach (var pest in pests)
                    {
                        //Create a PieChartData for each, this will be the PieChartData for each PestGroup
                        var ctrlptType = new PieChartData()
                        {
                            Label = pest,
                            LongLabel = pest,
                            Value = pestFinds.Where(grp => grp.PestGroup == group && grp.Pest == pest).Sum(i => i.Quantity),
                        };
                       
                        if (ctrlptType.Value > 0)
                        {
                            //Add the PestPieChartData to the PestGroup
                            groupData.PieChartData.Add(ctrlptType);
                        }
                        
                    }

                    if (groupData.PieChartData.Count > 0)
                    {
                        converted.Add(groupData);
                    }
                }
  
            }

            return converted;
        }

        /// <summary>
        /// Returns the Quantity total for one group and pest at siteId plus all its descendants. It
        /// recurses through the sites whose records in the same group give siteId as their
        /// ParentSiteId.
        /// </summary>
        private static double ChildSitePestFindPieChartData(List<PestFind> childPestFinds, Guid siteId, PieChartData pcd, string groupName, string pest)
        {
            var cValue = new double();

            //Take the quantity for this site, any child sites are also added to the qty
            cValue = childPestFinds.Where(grp => grp.PestGroup == groupName && grp.Pest == pest && grp.SiteId == siteId).Sum(i => i.Quantity);

            //If this site had child sites we'll call this method for each child
            foreach (var childSiteId in childPestFinds.Where(grp => grp.PestGroup == groupName && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList())
            {
                // Depth-first: each child returns its own subtree sum. For example, child B with 2
                // and its own child C with 4 returns 6 to B's parent.
                cValue += ChildSitePestFindPieChartData(childPestFinds, childSiteId, pcd, groupName, pest);
            }

            return cValue;

        }

        /// <summary>
        /// Same shape and rules as CreatePestFindPieChartData, but over PestSighting records; slice
        /// values are Quantity sums over the site tree, or over all records when siteId is
        /// Guid.Empty.
        /// </summary>
        public static List<PestPieChartData> CreatePestSightingPieChartData(List<PestSighting> pestFinds, Guid siteId)
        {
            var converted = new List<PestPieChartData>();

            //For currentSite we want to get all the PestGroups to start, ignoring the sites for now
            var groupList = pestFinds.Select(p => p.PestGroup).Distinct().ToList();

            var childSiteIds = new List<Guid>();

            //Now for each PestGroup create a pie chart for each pest name. 
            if (siteId != Guid.Empty)
            {
                // Site-scoped branch: each slice is the site's own sighting Quantity plus the
                // totals of its descendant sites in the same group.
                foreach (var group in groupList)
                {
                    //Create a PestPieChartData per PestGroup
                    var groupData = new PestPieChartData()
                    {
                        PestGroup = group,
                        PieChartData = new List<PieChartData>()
                    };

                    var pests = pestFinds.Where(n => n.PestGroup == group).Select(pf => pf.Pest).Distinct();

                    foreach (var pest in pests)
                    {
                        //Create a PieChartData for each, this will be the PieChartData for each PestGroup
                        var ctrlptType = new PieChartData()
                        {
                            Label = pest,
                            LongLabel = pest,
                            Value = pestFinds.Where(grp => grp.PestGroup == group && grp.Pest == pest && grp.SiteId == siteId).Sum(i => i.Quantity),
                        };

                        //Get a distinct list of all child site ids
                        if (pestFinds.Where(grp => grp.PestGroup == group && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList().Count > 0)
                        {
                            foreach (var childSiteId in pestFinds.Where(grp => grp.PestGroup == group && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList())
                            {
                                // Adds each direct child's subtree total; the helper handles any
                                // deeper levels.
                                ctrlptType.Value += ChildSitePestSightingPieChartData(pestFinds, childSiteId, ctrlptType, group, pest);
                            }
                        }
                        if (ctrlptType.Value > 0)
                        {
                            //Add the PestPieChartData to the PestGroup
                            groupData.PieChartData.Add(ctrlptType);
                        }
 
                    }

                    if (groupData.PieChartData.Count > 0)
                    {
                        converted.Add(groupData);
                    }
                }
            }
            else
            {
                foreach (var group in groupList)
                {
                    //Create a PestPieChartData per PestGroup
                    var groupData = new PestPieChartData()
                    {
                        PestGroup = group,
                        PieChartData = new List<PieChartData>()
                    };

                    var pests = pestFinds.Where(n => n.PestGroup == group).Select(pf => pf.Pest).Distinct();

                    foreach (var pest in pests)
                    {
                        //Create a PieChartData for each, this will be the PieChartData for each PestGroup
                        var ctrlptType = new PieChartData()
                        {
                            Label = pest,
                            LongLabel = pest,
                            Value = pestFinds.Where(grp => grp.PestGroup == group && grp.Pest == pest).Sum(i => i.Quantity),
                        };

                        if (ctrlptType.Value > 0)
                        {
                            //Add the PestPieChartData to the PestGroup
                            groupData.PieChartData.Add(ctrlptType);
                        }
                        
                    }

                    if (groupData.PieChartData.Count > 0)
                    {
                        converted.Add(groupData);
                    }
                }

            }

            return converted;
        }

        /// <summary>
        /// Sighting counterpart of the find helper: it returns the Quantity sum for this site,
        /// group and pest, plus the recursive totals of its child sites in the same group.
        /// </summary>
        private static double ChildSitePestSightingPieChartData(List<PestSighting> childPestFinds, Guid siteId, PieChartData pcd, string groupName, string pest)
        {
            var cValue = new double();

            //Take the quantity for this site, any child sites are also added to the qty
            cValue = childPestFinds.Where(grp => grp.PestGroup == groupName && grp.Pest == pest && grp.SiteId == siteId).Sum(i => i.Quantity);

            //If this site had child sites we'll call this method for each child
            foreach (var childSiteId in childPestFinds.Where(grp => grp.PestGroup == groupName && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList())
            {
                cValue += ChildSitePestSightingPieChartData(childPestFinds, childSiteId, pcd, groupName, pest);
            }

            return cValue;

        }

        /// <summary>
        /// Same structure as the other pie builders, but each slice value is a count of evidence
        /// records rather than a Quantity sum. For example, three evidence records for mice at the
        /// site and one at a child site give Mice = 4.
        /// </summary>
        public static List<PestPieChartData> CreatePestEvidencePieChartData(List<PestEvidence> pestFinds, Guid siteId)
        {
            var converted = new List<PestPieChartData>();

            //For currentSite we want to get all the PestGroups to start, ignoring the sites for now
            var groupList = pestFinds.Select(p => p.PestGroup).Distinct().ToList();

            var childSiteIds = new List<Guid>();

            //Now for each PestGroup create a pie chart for each pest name. 
            if (siteId != Guid.Empty)
            {
                foreach (var group in groupList)
                {
                    //Create a PestPieChartData per PestGroup
                    var groupData = new PestPieChartData()
                    {
                        PestGroup = group,
                        PieChartData = new List<PieChartData>()
                    };

                    var pests = pestFinds.Where(n => n.PestGroup == group).Select(pf => pf.Pest).Distinct();

                    foreach (var pest in pests)
                    {
                        //Create a PieChartData for each, this will be the PieChartData for each PestGroup
                        var ctrlptType = new PieChartData()
                        {
                            Label = pest,
                            LongLabel = pest,
                            Value = pestFinds.Where(grp => grp.PestGroup == group && grp.Pest == pest && grp.SiteId == siteId).Count(),
                        };

                        //Get a distinct list of all child site ids
                        if (pestFinds.Where(grp => grp.PestGroup == group && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList().Count > 0)
                        {
                            foreach (var childSiteId in pestFinds.Where(grp => grp.PestGroup == group && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList())
                            {
                                // Child subtrees contribute record counts, added to the site's own
                                // count.
                                ctrlptType.Value += ChildSitePestEvidencePieChartData(pestFinds, childSiteId, ctrlptType, group, pest);
                            }
                        }
                        if (ctrlptType.Value > 0)
                        {
                            //Add the PestPieChartData to the PestGroup
                            groupData.PieChartData.Add(ctrlptType);
                        }

                    }

                    if (groupData.PieChartData.Count > 0)
                    {
                        converted.Add(groupData);
                    }
                }
            }
            else
            {
                // Guid.Empty branch: each slice is the number of evidence records for that group
                // and pest across all sites.
                foreach (var group in groupList)
                {
                    //Create a PestPieChartData per PestGroup
                    var groupData = new PestPieChartData()
                    {
                        PestGroup = group,
                        PieChartData = new List<PieChartData>()
                    };

                    var pests = pestFinds.Where(n => n.PestGroup == group).Select(pf => pf.Pest).Distinct();

                    foreach (var pest in pests)
                    {
                        //Create a PieChartData for each, this will be the PieChartData for each PestGroup
                        var ctrlptType = new PieChartData()
                        {
                            Label = pest,
                            LongLabel = pest,
                            Value = pestFinds.Where(grp => grp.PestGroup == group && grp.Pest == pest).Count(),
                        };

                        if (ctrlptType.Value > 0)
                        {
                            //Add the PestPieChartData to the PestGroup
                            groupData.PieChartData.Add(ctrlptType);
                        }

                    }

                    if (groupData.PieChartData.Count > 0)
                    {
                        converted.Add(groupData);
                    }
                }

            }

            return converted;
        }

        /// <summary>
        /// Counts the evidence records for this site, group and pest, then adds the counts of
        /// descendant sites reached through same-group ParentSiteId links.
        /// </summary>
        private static double ChildSitePestEvidencePieChartData(List<PestEvidence> childPestFinds, Guid siteId, PieChartData pcd, string groupName, string pest)
        {
            var cValue = new double();

            //Take the count for this site, any child sites are also added to the count
            cValue = childPestFinds.Where(grp => grp.PestGroup == groupName && grp.Pest == pest && grp.SiteId == siteId).Count();

            //If this site had child sites we'll call this method for each child
            foreach (var childSiteId in childPestFinds.Where(grp => grp.PestGroup == groupName && grp.ParentSiteId == siteId).Select(rt => rt.SiteId).Distinct().ToList())
            {
                cValue += ChildSitePestEvidencePieChartData(childPestFinds, childSiteId, pcd, groupName, pest);
            }

            return cValue;

        }

        //Methods for Monthly Data

        public static List<StackedBarChartData> CreateMonthlyPestBarChartData(List<PestFind> pestFinds, Guid siteId, DateTime startDate, DateTime stopDate, string period)
        {
            // Builds bar data for every pest group present in the finds and appends each group's
            // month series in turn. The result holds one entry per group per month, grouped by
            // DataGroup in the order the groups first appear.
            var pestGroups = pestFinds.Select(p => p.PestGroup).Distinct().ToList();

            var barChartData = new List<StackedBarChartData>();

            foreach (var pestGroup in pestGroups)
            {
                barChartData.AddRange(CreateMonthlyPestGroupBarChartData(pestFinds, siteId, pestGroup, startDate, stopDate, period));
            }

            return barChartData;
        }

        /// <summary>
        /// Single-group overload. If the group has no finds, the pest list is empty and each month
        /// still yields a bar with empty labels and values.
        /// </summary>
        public static List<StackedBarChartData> CreateMonthlyPestBarChartData(List<PestFind> pestFinds, Guid siteId, DateTime startDate, DateTime stopDate, string period, string pestGroup)
        {
            
            var barChartData = new List<StackedBarChartData>();
                barChartData.AddRange(CreateMonthlyPestGroupBarChartData(pestFinds, siteId, pestGroup, startDate, stopDate, period));
           
            return barChartData;
        }

        /// <summary>
        /// Produces one StackedBarChartData per month, from startDate up to but not including
        /// stopDate, each pairing the group's pest names with that month's totals. With period
        /// "Previous", the same window is shifted back one year.
        /// </summary>
        private static List<StackedBarChartData> CreateMonthlyPestGroupBarChartData(List<PestFind> pestFinds, Guid siteId, string pestGroup, DateTime startDate, DateTime stopDate, string period)
        {
            //Get the distinct pests in this group

            var pestList = pestFinds.Where(g => g.PestGroup == pestGroup).Select(p => p.Pest).Distinct().ToList();

            var barChartData = new List<StackedBarChartData>();

            //This is to get the previous year
            var previousStart = startDate.AddYears(-1);
            // For example, 2024-01-01 to 2024-07-01 becomes 2023-01-01 to 2023-07-01, giving six
            // bars for January to June 2023.
            var previousStop = stopDate.AddYears(-1);

            // Any other period value, including null, uses the given window unchanged.
            if (period == "Previous")
            {
                // The loop steps with AddMonths, which clamps the day to the month's length:
                // starting on 2023-01-31 gives 2023-02-28 and then 2023-03-28. Each bar covers the
                // whole calendar month of its date, so the day only affects where the loop stops.
                for (var date = previousStart; date < previousStop; date = date.AddMonths(1))
                {
                    var bcDate = date;

                    // A fresh dictionary is used for each month, so totals never carry over
                    // between bars.
                    var pestData = new Dictionary<string, int>();

                    GetSiteMonthlyPestBarChartData(ref pestData, siteId, pestFinds, pestList, bcDate);

                    // Label puts the month number before the year, so March 2023 gives "3 / 2023".
                    // Month is the abbreviated month name from the "MMM" format in the current
                    // culture.
                    var pdResult = new StackedBarChartData()
                    {
                        Label = bcDate.Month.ToString() + " / "+ bcDate.Year.ToString(),
                        Month = bcDate.ToString("MMM"),
                        Year = bcDate.Year.ToString(),
                        PointLabels = pestData.Keys.ToList(),
                        Values = pestData.Values.ToList(),
                        DataGroup = pestGroup
                    };

                    barChartData.Add(pdResult);
                }
            }
            else
            {
                // startDate is a by-value parameter, so advancing it here does not affect the
                // caller. If startDate is not before stopDate, no bars are produced.
                while (startDate < stopDate)
                {
                    var bcDate = startDate;

                    var pestData = new Dictionary<string, int>();

                    GetSiteMonthlyPestBarChartData(ref pestData, siteId, pestFinds, pestList, bcDate);

                    // PointLabels and Values come from the same dictionary, and Dictionary
                    // enumerates Keys and Values in matching order, so PointLabels[i] names the
                    // pest counted in Values[i].
                    var pdResult = new StackedBarChartData()
                    {
                        Label = bcDate.Month.ToString() + " / " + bcDate.Year.ToString(),
                        Month = bcDate.ToString("MMM"),
                        Year = bcDate.Year.ToString(),
                        PointLabels = pestData.Keys.ToList(),
                        Values = pestData.Values.ToList(),
                        DataGroup = pestGroup
                    };

                    barChartData.Add(pdResult);
                    startDate = startDate.AddMonths(1);
                }
            }

            return barChartData;
        }

        /// <summary>
        /// Fills pestData with one entry per pest in pestList, summing the Quantity of records
        /// noted in the calendar month of date. It then recurses into child sites so their sums are
        /// added to the same keys. The top-level call adds the keys, and recursive calls take the
        /// ContainsKey branch to add to them. Records are matched on pest name, month, year and
        /// site; the pest group is not checked here.
        /// </summary>
        private static void GetSiteMonthlyPestBarChartData(ref Dictionary<string, int> pestData, Guid siteId, List<PestFind> pestFinds, List<string> pestList, DateTime date)
        {
            //Populate the pest quantities for this site's findings
            foreach (var pest in pestList)
            {
                if (pestData.ContainsKey(pest))
                {
                    // On recursive calls siteId is a child site's id, so this adds only that
                    // child's own records for the month.
                    if (siteId != Guid.Empty)
                    {
                         pestData[pest] += pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year && p.SiteId == siteId).Sum(p => p.Quantity);
                    }
                    else
                    {
                        pestData[pest] += pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year).Sum(p => p.Quantity);
                    }
                    
                }
                else
                {
                    if (siteId != Guid.Empty)
                    {
                        // The first visit to a pest creates its key, even with a zero sum, so
                        // every pest in the group appears in each bar.
                        pestData.Add(pest, pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year && p.SiteId == siteId).Sum(p => p.Quantity));
                    }
                    else
                    {
                        pestData.Add(pest, pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year).Sum(p => p.Quantity));
                    }
                    
                }
            }

            // Children are any records whose ParentSiteId is this site, across all groups and
            // months, so the walk reaches every descendant site that appears in the list. With
            // Guid.Empty the sums above already cover all sites, so no recursion happens.
            if (siteId != Guid.Empty)
            {
                var childSiteIds = pestFinds.Where(s => s.ParentSiteId == siteId).Select(s => s.SiteId).Distinct().ToList();

                foreach (var csi in childSiteIds)
                {
                    // The same dictionary is passed down, so each child's month totals are added
                    // into the parent's entries. For example, 4 rats at the site plus 1 rat at a
                    // child site gives Rats = 5.
                    GetSiteMonthlyPestBarChartData(ref pestData, csi, pestFinds, pestList, date);
                }
            }
        }

        public static List<StackedBarChartData> CreateMonthlyPestSightingBarChartData(List<PestSighting> pestFinds, Guid siteId, DateTime startDate, DateTime stopDate, string period)
        {
            // Sighting version of the all-groups bar builder: one month series per distinct pest
            // group, appended in first-seen order.
            var pestGroups = pestFinds.Select(p => p.PestGroup).Distinct().ToList();

            var barChartData = new List<StackedBarChartData>();

            foreach (var pestGroup in pestGroups)
            {
                barChartData.AddRange(CreateMonthlyPestSightingsGroupBarChartData(pestFinds, siteId, pestGroup, startDate, stopDate, period));
            }

            return barChartData;
        }

        /// <summary>
        /// Single-group sighting overload; an unknown group yields bars with empty label and value
        /// lists.
        /// </summary>
        public static List<StackedBarChartData> CreateMonthlyPestSightingBarChartData(List<PestSighting> pestFinds, Guid siteId, DateTime startDate, DateTime stopDate, string period, string pestGroup)
        {
            
            var barChartData = new List<StackedBarChartData>();
            barChartData.AddRange(CreateMonthlyPestSightingsGroupBarChartData(pestFinds, siteId, pestGroup, startDate, stopDate, period));
       
            return barChartData;
        }

        /// <summary>
        /// Same month windowing as the find version: from startDate up to stopDate, or the same
        /// months one year earlier when period is "Previous". Values are sighting Quantity sums for
        /// the site tree.
        /// </summary>
        private static List<StackedBarChartData> CreateMonthlyPestSightingsGroupBarChartData(List<PestSighting> pestFinds, Guid siteId, string pestGroup, DateTime startDate, DateTime stopDate, string period)
        {
            //Get the distinct pests in this group

            var pestList = pestFinds.Where(g => g.PestGroup == pestGroup).Select(p => p.Pest).Distinct().ToList();

            var barChartData = new List<StackedBarChartData>();

            //This is to get the previous year
            var previousStart = startDate.AddYears(-1);
            var previousStop = stopDate.AddYears(-1);

            if (period == "Previous")
            {
                // Steps one month at a time; the bound is exclusive, so a month whose start date
                // equals previousStop gets no bar.
                for (var date = previousStart; date < previousStop; date = date.AddMonths(1))
                {
                    var bcDate = date;

                    var pestSightData = new Dictionary<string, int>();

                    GetSiteMonthlyPestSightingsBarChartData(ref pestSightData, siteId, pestFinds, pestList, bcDate);

                    var pdResult = new StackedBarChartData()
                    {
                        Label = bcDate.Month.ToString() + " / " + bcDate.Year.ToString(),
                        Month = bcDate.ToString("MMM"),
                        Year = bcDate.Year.ToString(),
                        PointLabels = pestSightData.Keys.ToList(),
                        Values = pestSightData.Values.ToList(),
                        DataGroup = pestGroup
                    };

                    barChartData.Add(pdResult);
                }
            }
            else
            {
                // Advances the local copy of startDate; the loop ends as soon as it reaches
                // stopDate.
                while (startDate < stopDate)
                {
                    var bcDate = startDate;

                    var pestSightData = new Dictionary<string, int>();

                    GetSiteMonthlyPestSightingsBarChartData(ref pestSightData, siteId, pestFinds, pestList, bcDate);

                    var pdResult = new StackedBarChartData()
                    {
                        Label = bcDate.Month.ToString() + " / " + bcDate.Year.ToString(),
                        Month = bcDate.ToString("MMM"),
                        Year = bcDate.Year.ToString(),
                        PointLabels = pestSightData.Keys.ToList(),
                        Values = pestSightData.Values.ToList(),
                        DataGroup = pestGroup
                    };

                    barChartData.Add(pdResult);
                    startDate = startDate.AddMonths(1);
                }
            }

            return barChartData;
        }

        /// <summary>
        /// Adds this site's monthly sighting Quantity per pest into pestData, creating keys on the
        /// first call, then recurses into child sites so they accumulate into the same entries.
        /// </summary>
        private static void GetSiteMonthlyPestSightingsBarChartData(ref Dictionary<string, int> pestData, Guid siteId, List<PestSighting> pestFinds, List<string> pestList, DateTime date)
        {
            //Populate the pest quantities for this site's sightings
            foreach (var pest in pestList)
            {
                if (pestData.ContainsKey(pest))
                {
                    if (siteId != Guid.Empty)
                    {
                         pestData[pest] += pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year && p.SiteId == siteId).Sum(p => p.Quantity);
                    }
                    else
                    {
                        pestData[pest] += pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year).Sum(p => p.Quantity);
                    }
                    
                }
                else
                {
                    if (siteId != Guid.Empty)
                    {
                        pestData.Add(pest, pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year && p.SiteId == siteId).Sum(p => p.Quantity));
                    }
                    else
                    {
                        pestData.Add(pest, pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year).Sum(p => p.Quantity));
                    }
                }
            }

            if (siteId != Guid.Empty)
            {
                // Child sites are found from any sighting record naming this site as parent,
                // regardless of group or month.
                var childSiteIds = pestFinds.Where(s => s.ParentSiteId == siteId).Select(s => s.SiteId).Distinct().ToList();

                foreach (var csi in childSiteIds)
                {
                    GetSiteMonthlyPestSightingsBarChartData(ref pestData, csi, pestFinds, pestList, date);
                }
            }
        }

        /// <summary>
        /// Evidence version of the all-groups bar builder; each bar's values are record counts
        /// rather than Quantity sums.
        /// </summary>
        public static List<StackedBarChartData> CreateMonthlyPestEvidenceBarChartData(List<PestEvidence> pestFinds, Guid siteId, DateTime startDate, DateTime stopDate, string period)
        {
            var pestGroups = pestFinds.Select(p => p.PestGroup).Distinct().ToList();

            var barChartData = new List<StackedBarChartData>();

            foreach (var pestGroup in pestGroups)
            {
                barChartData.AddRange(CreateMonthlyPestEvidenceGroupBarChartData(pestFinds, siteId, pestGroup, startDate, stopDate, period));
            }

            return barChartData;
        }

        /// <summary>
        /// Single-group evidence overload, with the same month windowing as the other bar builders.
        /// </summary>
        public static List<StackedBarChartData> CreateMonthlyPestEvidenceBarChartData(List<PestEvidence> pestFinds, Guid siteId, DateTime startDate, DateTime stopDate, string period, string pestGroup)
        {
            var barChartData = new List<StackedBarChartData>();
            barChartData.AddRange(CreateMonthlyPestEvidenceGroupBarChartData(pestFinds, siteId, pestGroup, startDate, stopDate, period));

            return barChartData;
        }

        /// <summary>
        /// Builds one bar per month with the number of evidence records per pest in the site tree.
        /// "Previous" shifts both bounds back one year before stepping.
        /// </summary>
        private static List<StackedBarChartData> CreateMonthlyPestEvidenceGroupBarChartData(List<PestEvidence> pestFinds, Guid siteId, string pestGroup, DateTime startDate, DateTime stopDate, string period)
        {
            //Get the distinct pests in this group

            var pestList = pestFinds.Where(g => g.PestGroup == pestGroup).Select(p => p.Pest).Distinct().ToList();

            var barChartData = new List<StackedBarChartData>();

            //This is to get the previous year
            var previousStart = startDate.AddYears(-1);
            var previousStop = stopDate.AddYears(-1);

            if (period == "Previous")
            {
                for (var date = previousStart; date < previousStop; date = date.AddMonths(1))
                {
                    var bcDate = date;

                    var pestEvidenceData = new Dictionary<string, int>();
                    
                    // Counts are written into pestEvidenceData through the helper, which may
                    // recurse into child sites before this bar is built.
                    GetSiteMonthlyPestEvicenceBarChartData(ref pestEvidenceData, siteId, pestFinds, pestList, bcDate);
   
                    var pdResult = new StackedBarChartData()
                    {
                        Label = bcDate.Month.ToString() + " / " + bcDate.Year.ToString(),
                        Month = bcDate.ToString("MMM"),
                        Year = bcDate.Year.ToString(),
                        PointLabels = pestEvidenceData.Keys.ToList(),
                        Values = pestEvidenceData.Values.ToList(),
                        DataGroup = pestGroup
                    };

                    barChartData.Add(pdResult);
                }
            }
            else
            {
                while (startDate < stopDate)
                {
                    var bcDate = startDate;

                    var pestEvidenceData = new Dictionary<string, int>();

                    // Same helper call for the unshifted window; bcDate keeps the month being
                    // counted while startDate advances.
                    GetSiteMonthlyPestEvicenceBarChartData(ref pestEvidenceData, siteId, pestFinds, pestList, bcDate);

                    var pdResult = new StackedBarChartData()
                    {
                        Label = bcDate.Month.ToString() + " / " + bcDate.Year.ToString(),
                        Month = bcDate.ToString("MMM"),
                        Year = bcDate.Year.ToString(),
                        PointLabels = pestEvidenceData.Keys.ToList(),
                        Values = pestEvidenceData.Values.ToList(),
                        DataGroup = pestGroup
                    };

                    barChartData.Add(pdResult);
                    startDate = startDate.AddMonths(1);
                }
            }



            return barChartData;
        }

        /// <summary>
        /// Counts evidence records per pest for this site in the calendar month of date, then
        /// recurses into child sites so their counts are added to the same keys. For example, 2
        /// records at the site and 1 at a child site give 3.
        /// </summary>
        private static void GetSiteMonthlyPestEvicenceBarChartData(ref Dictionary<string, int> pestData, Guid siteId, List<PestEvidence> pestFinds, List<string> pestList, DateTime date)
        {
            //Populate the pest evidence counts for this site
            foreach (var pest in pestList)
            {
                if (pestData.ContainsKey(pest))
                {
                    if (siteId != Guid.Empty)
                    {
                        pestData[pest] += pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year && p.SiteId == siteId).Count();
                    }
                    else
                    {
                        pestData[pest] += pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year).Count();
                    }
                    
                }
                else
                {
                    if (siteId != Guid.Empty)
                    {
                        pestData.Add(pest, pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year && p.SiteId == siteId).Count());
                    }
                    else
                    {
                        pestData.Add(pest, pestFinds.Where(p => p.Pest == pest && p.NotedDate.Month == date.Month && p.NotedDate.Year == date.Year).Count());
                    }
                }
            }

            if (siteId != Guid.Empty)
            {
                // Any evidence record naming this site as parent contributes its SiteId once,
                // thanks to Distinct, so each child site is walked once per parent.
                var childSiteIds = pestFinds.Where(s => s.ParentSiteId == siteId).Select(s => s.SiteId).Distinct().ToList();

                foreach (var csi in childSiteIds)
                {
                    GetSiteMonthlyPestEvicenceBarChartData(ref pestData, csi, pestFinds, pestList, date);
                }
            }
        }


        /// <summary>
        /// Charts threshold activity per device type. Device types are the distinct DeviceTypeId
        /// values in input order, and each contributes one bar per month.
        /// </summary>
        public static List<StackedBarChartData> CreateVisitThresholdBarChartData(List<VisitThresholdActivity> visitThresholds, DateTime startDate, DateTime stopDate, string period)
        {
            var deviceTypes = visitThresholds.Select(p => p.DeviceTypeId).Distinct().ToList();

            var barChartData = new List<StackedBarChartData>();

            foreach (var deviceTypeId in deviceTypes)
            {
                //Take the device type name for this device type id
                var deviceType = visitThresholds.Where(dt => dt.DeviceTypeId == deviceTypeId).Select(p => p.DeviceType).Distinct().FirstOrDefault();

                barChartData.AddRange(CreateVisitThresholdDeviceTypeBarChartData(visitThresholds, deviceTypeId, deviceType, startDate, stopDate, period));
            }

            return barChartData;
        }

        /// <summary>
        /// Builds one single-value bar per month whose value is the number of activity records of
        /// this device type in that calendar month. Records are selected by the DeviceType name,
        /// while DeviceTypeId is only copied onto each bar.
        /// </summary>
        private static List<StackedBarChartData> CreateVisitThresholdDeviceTypeBarChartData(List<VisitThresholdActivity> pestFindThresholds, Guid deviceTypeId, string deviceType, DateTime startDate, DateTime stopDate, string period)
        {
            //Get a collection of visits that contribute over this threshold.  We need it to get the timeframe later.
            var resultsForDeviceType = pestFindThresholds.Where(g => g.DeviceType == deviceType).ToList();

            var startDate2 = pestFindThresholds.Min(d => d.VisitDate);
            var stopDate2 = pestFindThresholds.Max(d => d.VisitDate);


            var barChartData = new List<StackedBarChartData>();

            // Both bounds keep only the date part, so the time of day is dropped; the months
            // covered match the other branch.
            var previousStart = new DateTime(startDate.Year, startDate.Month, startDate.Day);
            var previousStop = new DateTime(stopDate.Year, stopDate.Month, stopDate.Day);

            if (period == "Previous")
            {
                // For example, 2024-01-10 to 2024-04-10 gives bars for January, February and March
                // 2024, each counting that month's activity records.
                for (var date = previousStart; date < previousStop; date = date.AddMonths(1))
                {
                    var stackedBarChartData = new StackedBarChartData()
                    {
                        Label = date.Month.ToString() + " / " + date.Year.ToString(),
                        Month = date.ToString("MMM"),
                        Year = date.Year.ToString(),
                        PointLabels = new List<string>() { deviceType },
                        Values = new List<int>() { resultsForDeviceType.Where(dt => dt.VisitDate.Year == date.Year && dt.VisitDate.Month == date.Month).ToList().Count() },
                        DataGroup = deviceType,
                        DeviceTypeId = deviceTypeId,
                    };

                    barChartData.Add(stackedBarChartData);
                   
                }
            }
            else
            {
                // Same month stepping on the dates as given, with stopDate exclusive.
                for (var date = startDate; date < stopDate; date = date.AddMonths(1))
                {
                    var stackedBarChartData = new StackedBarChartData()
                    {
                        Label = date.Month.ToString() + " / " + date.Year.ToString(),
                        Month = date.ToString("MMM"),
                        Year = date.Year.ToString(),
                        PointLabels = new List<string>() { deviceType },
                        Values = new List<int>() { resultsForDeviceType.Where(dt => dt.VisitDate.Year == date.Year && dt.VisitDate.Month == date.Month).ToList().Count() },
                        DataGroup = deviceType,
                        DeviceTypeId = deviceTypeId,
                    };

                    barChartData.Add(stackedBarChartData);
                }
            }

            return barChartData;
        }

        /// <summary>
        /// Finds visits, taken as one device on one calendar day, whose finds add up to at least
        /// that device's VisitCatchThreshold. It returns one VisitThresholdActivity per qualifying
        /// visit.
        /// </summary>
        public static List<VisitThresholdActivity> GetPerVisitPestFindThresholdActivity(List<PestFind> pestFinds, List<DeviceThresholds> thresholds)
        {
            var visitActivity = new List<VisitThresholdActivity>();

            foreach (var visit in pestFinds)
            {
                // The first find of each device and day creates the entry; once that entry exists,
                // later finds on the same day are skipped. A visit below its threshold adds
                // nothing, so each later find of that visit repeats the same check with the same
                // result.
                if (visitActivity.Where(d => d.DeviceId == visit.DeviceId && d.VisitDate.Month == visit.NotedDate.Month && d.VisitDate.Year == visit.NotedDate.Year && d.VisitDate.Day == visit.NotedDate.Day).FirstOrDefault() == null)
                {
                    var device = new DeviceThresholds();
                    device.Id = visit.DeviceId;

                    DeviceThresholds threshold = null;

                    //Possible for the DeviceTypeId to be missing from the threshold list, so we need to handle it
                    try
                    {
                        // Thresholds are matched by their Id against the find's DeviceId; with no
                        // match, threshold stays null.
                        threshold  = thresholds.Where(i => i.Id == visit.DeviceId).FirstOrDefault();
                    }
                    catch (Exception)
                    {
                    }

                    //It's possible to have no thresholds, but in this case if there's no threshold we probably
                    //shouldn't be tracking activity for threshold and we should return nothing.
                    if (threshold != null && threshold.VisitCatchThreshold != 0)
                    {
                        // This is reached only when a non-zero threshold exists; a device with no
                        // entry or a zero threshold is not tracked. All finds of that device on
                        // that day are gathered. For example, finds of 2 and 3 against a threshold
                        // of 5 sum to 5 and qualify.
                        var pestFindCount = pestFinds.Where(d => d.DeviceId == visit.DeviceId && d.NotedDate.Month == visit.NotedDate.Month && d.NotedDate.Year == visit.NotedDate.Year && d.NotedDate.Day == visit.NotedDate.Day).ToList();

                        if (pestFindCount.Sum(t => t.Quantity) >= threshold.VisitCatchThreshold)
                        {

                            // VisitDate keeps the full NotedDate of the first find seen for the
                            // visit. DeviceType joins the type code and type name as "code -
                            // name", the form the device type chart later filters on.
                            visitActivity.Add(
                                new VisitThresholdActivity()
                                {
                                    DeviceId =  visit.DeviceId,
                                    ActivityType = "PestFind",
                                    DeviceType = visit.DeviceTypeCode + " - " + visit.DeviceType,
                                    DeviceTypeId = visit.DeviceTypeId,
                                    DeviceName = visit.DeviceName,
                                    SitePath = visit.SitePath,
                                    Quantity = pestFindCount.Sum(t => t.Quantity),
                                    ThresholdSetting = threshold.VisitCatchThreshold,
                                    VisitDate = visit.NotedDate
                                });
                        }
                    }
                }

            }

            // Entries follow the order in which each qualifying visit's first find appears in
            // pestFinds.
            return visitActivity;
        }
    }
}
