/*
 * Loads a sequence record and its step rows from the application session, then exposes the step at
 * StepIndex through typed read-only properties. Each constructor finds the sequence by name or by
 * Oid and copies its Oid, Table and Template columns. It then queries the Steps table for rows
 * whose Sequence matches that Oid, sorted by StepId. Every per-step property reads through
 * CurrentStep, so changing StepIndex is what moves the macro along. Load errors are caught and
 * traced rather than thrown, which can leave a partly filled object.
 */
using SeltaTro.Template.Application;
using System;
using System.Data;
using System.Diagnostics;

namespace Aurora.Template.Code
{
    public class Macro
    {
        /// <summary>
        /// Uses Convert.ToInt32, so both an integer column and numeric text work. A null column or
        /// a missing current step gives 0.
        /// </summary>
        public int Action
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Action"))
                    {
                        return Convert.ToInt32(CurrentStep["Action"]);
                    }
                }

                return 0;
            }
        }

        public string Caption
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Caption"))
                    {
                        return (string)CurrentStep["Caption"];
                    }
                }

                return string.Empty;
            }
        }

        public string Comments
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Comments"))
                    {
                        return (string)CurrentStep["Comments"];
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the same Value column as the Value property but converts it to int. A stored "2"
        /// gives 2, while non-numeric text makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public int CompareType
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Value"))
                    {
                        return Convert.ToInt32(CurrentStep["Value"]);
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Every step property depends on this row. With three loaded rows, StepIndex 0 to 2 return
        /// a row, while -1 or 3 return null, so the properties fall back to 0, empty string or
        /// Guid.Empty instead of throwing.
        /// </summary>
        public DataRow CurrentStep
        {
            get
            {
                if (Steps == null)
                {
                    return null;
                }

                if (Steps == null || this.StepIndex < 0 || this.StepIndex >= Steps.Rows.Count)
                {
                    return null;
                }

                // Rows follow the query's ORDER BY [StepId], so the index is a position, not a
                // StepId. With StepIds 10, 20 and 30, StepIndex 1 selects the row whose StepId is
                // 20.
                return Steps.Rows[this.StepIndex];
            }
        }

        public string DisplayMember
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("DisplayMember"))
                    {
                        return (string)CurrentStep["DisplayMember"];
                    }
                }

                return string.Empty;
            }
        }

        public string Filter
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Filter"))
                    {
                        return (string)CurrentStep["Filter"];
                    }
                }

                return string.Empty;
            }
        }

        public Guid InstanceId { get; private set; }

        public DataTable Items { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// This is the current step's own Oid, distinct from InstanceId, which holds the sequence's
        /// Oid. The column must hold a Guid for the cast to succeed.
        /// </summary>
        public Guid Oid
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Oid"))
                    {
                        return (Guid)CurrentStep["Oid"];
                    }
                }

                return Guid.Empty;
            }
        }

        public Guid OnFail
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("OnFail"))
                    {
                        return (Guid)CurrentStep["OnFail"];
                    }
                }

                return Guid.Empty;
            }
        }

        public Guid OnSuccess
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("OnSuccess"))
                    {
                        return (Guid)CurrentStep["OnSuccess"];
                    }
                }

                return Guid.Empty;
            }
        }

        /// <summary>
        /// Filled from the sequence record's Table column, unlike the Table property, which reads
        /// the current step's column of the same name.
        /// </summary>
        public Guid SaveTo { get; protected set; }

        /// <summary>
        /// Returns 0 when loading failed before Steps was assigned, so callers can use it as the
        /// upper bound for StepIndex.
        /// </summary>
        public int StepCount
        {
            get
            {
                if (Steps == null)
                {
                    return 0;
                }

                return Steps.Rows.Count;
            }
        }

        public int StepId
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("StepId"))
                    {
                        return Convert.ToInt32(CurrentStep["StepId"]);
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// The setter accepts any value. Bounds are handled only by CurrentStep returning null.
        /// </summary>
        public int StepIndex { get; set; }

        public DataTable Steps { get; protected set; }

        public Guid Table
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Table"))
                    {
                        return (Guid)CurrentStep["Table"];
                    }
                }

                return Guid.Empty;
            }
        }

        public Guid Template { get; protected set; }

        /// <summary>
        /// Shares the Value column with CompareType. The direct string cast expects the column to
        /// hold text.
        /// </summary>
        public string Value
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Value"))
                    {
                        return (string)CurrentStep["Value"];
                    }
                }

                return string.Empty;
            }
        }

        public string ValueMember
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("ValueMember"))
                    {
                        return (string)CurrentStep["ValueMember"];
                    }
                }

                return string.Empty;
            }
        }

        public string Variable
        {
            get
            {
                if (CurrentStep != null)
                {
                    if (!CurrentStep.IsNull("Variable"))
                    {
                        return (string)CurrentStep["Variable"];
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Looks up the sequence by its Name column.
        /// </summary>
        public Macro(string Name)
        {
            try
            {
                // Assigned before the lookup, so the name is kept even when the sequence cannot be
                // found.
                this.Name = Name;
                DataRow Record = ZendaliaApplication.Session.FindRecord("Sequences", "Name", Name);

                if (Record == null)
                {
                    // Thrown only to reach the catch below, which traces it; callers never see
                    // this exception.
                    throw new Exception(string.Format("Sequence '{0}' not found", Name));
                }

                InstanceId = (Guid)Record["Oid"];
                Trace.WriteLine(string.Format("Macro {0} '{1}' loaded", Name, InstanceId));

                if (Record.IsNull("Table"))
                {
                    SaveTo = Guid.Empty;
                }
                else
                {
                    SaveTo = (Guid)Record["Table"];
                }
                if (Record.IsNull("Template"))
                {
                    Template = Guid.Empty;
                }
                else
                {
                    Template = (Guid)Record["Template"];
                }

                // @Param1 is bound to the sequence Oid. This runs after the SaveTo and Template
                // casts, so a failure there leaves Steps null and StepCount at 0.
                Steps = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1 ORDER BY [StepId]", Record["Oid"]);
                // Reached only on success; after a failure StepIndex keeps its default of 0
                // anyway.
                StepIndex = 0;
            }
            catch (Exception)
            {
                // Every load error ends here. The object is still returned, with InstanceId at
                // Guid.Empty or whatever values were assigned before the failure.
                Trace.WriteLine(string.Format("Error Loading Macro {0}", Name));
            }
        }

        /// <summary>
        /// Loads the same way as the name constructor but keyed by Oid. Name stays null if the
        /// record's Name column is null.
        /// </summary>
        public Macro(Guid Oid)
        {
            try
            {
                DataRow Record = ZendaliaApplication.Session.FindRecord("Sequences", "Oid", Oid);

                if (Record == null)
                {
                    throw new Exception(string.Format("Sequence '{0}' not found", Oid));
                }

                InstanceId = (Guid)Record["Oid"];
                if (!Record.IsNull("Name"))
                {
                    Name = (string)Record["Name"];
                }

                Trace.WriteLine(string.Format("Macro {0} '{1}' loaded", Name, InstanceId));

                // Loaded before SaveTo and Template in this constructor, so a bad Table or
                // Template value still leaves the steps usable.
                Steps = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1 ORDER BY [StepId]", Record["Oid"]);
                if (Record.IsNull("Table"))
                {
                    SaveTo = Guid.Empty;
                }
                else
                {
                    SaveTo = (Guid)Record["Table"];
                }
                if (Record.IsNull("Template"))
                {
                    Template = Guid.Empty;
                }
                else
                {
                    Template = (Guid)Record["Template"];
                }

                StepIndex = 0;
            }
            catch (Exception)
            {
                // Traces the requested Oid because Name may never have been set.
                Trace.WriteLine(string.Format("Error Loading Macro {0}", Oid));
            }
        }

    }
}
