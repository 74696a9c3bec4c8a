/*
 * Lets a report form register the controls its filters come from and then read their current
 * values through properties. The registered controls are a database text box, a client list,
 * location, ICD and doctor combos, program selectors and date pickers. Registering clients,
 * programs or a time mode also records a dependency kind in an enum, which callers read through
 * the Get... properties. Getters fall back to null, 0, "" or an empty list when their control was
 * never registered.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sql;

public class ReportFilter
{
    /// <summary>
    /// Stays null until SetDatabaseDepend; GetDatabaseDepend then reads the box's live text at call
    /// time.
    /// </summary>
    private TextBox            teDatabase = null;

    /// <summary>
    /// Becomes Selected only through SetClientDepend; nothing resets it to None.
    /// </summary>
    public enum                ClientDepend {None, Selected};
    private ClientDepend       clientDepend_ = ClientDepend.None;

    /// <summary>
    /// Single after the combo overload of SetProgramsDepend, Several after either other overload;
    /// the last call made wins.
    /// </summary>
    public enum                ProgramDepend {None, Single, Several};  
    private ProgramDepend      programDepend_ = ProgramDepend.None;

    private ComboBox           locations_  = null;  // depend on selected location in combobox
    private ComboBox           icdcodes_   = null;   // depend on selected ICD9code in combobox
    private ComboBox           doctors_    = null;    // depend on selected doctor in combobox
    private ListBox            clients_    = null;     // depend on selected client

    private CheckBox           ProgramSeveral_CCSP = null;
    private CheckBox           ProgramSeveral_SOURCE1 = null;
    private CheckBox           ProgramSeveral_SOURCE2 = null;
    private CheckBox           ProgramSeveral_SOURCE3 = null;
    private CheckBox           ProgramSeveral_SOURCE4 = null;
    private ComboBox           ProgramSingle_combo = null;

    /// <summary>
    /// Day and Month come from SetTimeDepend(td, dtp), and Interval comes from the two-picker
    /// overload.
    /// </summary>
    public enum                TimeDepend {None,Day,Month, Interval};
    private TimeDepend         timeDepend_ = TimeDepend.None;
    private DateTimePicker     TimeDay = null;
    private DateTimePicker     TimeMonth = null;
    private DateTimePicker     TimeIntervalFrom = null;
    private DateTimePicker     TimeIntervalTo = null;

    private CheckedListBox     SeveralPrograms_ = null;
 
    public ReportFilter()
    {
    }

    public void        SetDatabaseDepend(TextBox te)
    {
        teDatabase = te;
    }

    public string     GetDatabaseDepend
    {
        get
        {
            if (teDatabase == null)
                return null;

            return teDatabase.Text;
        }
    }

    public ProgramDepend GetProgramDepend
    {
        get
        {
            return programDepend_;
        }
    }
    public ClientDepend GetClientDepend
    {
        get
        {
            return clientDepend_;
        }
    }

    public void SetClientDepend(ListBox clients)
    {
        clients_ = clients;
        clientDepend_ = ClientDepend.Selected;
    }


    /// <summary>
    /// Copies every non-null entry of the registered list box's Items collection, in list order,
    /// not only the highlighted rows; with no list registered the result is empty.
    /// </summary>
    public Client.List_t SelectedClients
    {
        get
        {
            Client.List_t result = new Client.List_t();
            if (clients_ != null)
            {
                // The foreach casts each item to Client, so any item of another type throws
                // InvalidCastException.
                foreach (Client c in clients_.Items)
                {
                    if (c != null)
                    {
                        result.Add(c);
                    }
                }
            }

            return result;
        }
    }


    public void           SetLocationDepend(ComboBox loc)
    {
        locations_ = loc;
    }

    public bool           LocationDepend
    {
        get
        {
            return locations_ != null;
        }
    }

    public uint           Location
    {
        get
        {
            // Expects the combo's SelectedItem to be a DictItem; with no selection the cast gives
            // null and reading Id throws.
            return locations_ == null ? 0 : (locations_.SelectedItem as DataModel.DictItem).Id;
        }
    }

    public string         LocationText
    {
        get
        {
            return locations_ == null ? "" : (locations_.SelectedItem as DataModel.DictItem).Name;
        }
    }

    public void          SetICDDepend(ComboBox icd)
    {
        icdcodes_ = icd;
    }

    public bool           ICDDepend
    {
        get
        {
            return icdcodes_ != null;
        }
    }

    public string       ICD9Code
    {
        get
        {
            ICDCode icd = icdcodes_ == null ? null : icdcodes_.SelectedItem as ICDCode;
            string s = icd == null ? "" : icd.Code;
            // Keeps the part before the first dot: "250.01" becomes "250", a code without a dot is
            // unchanged, and no selection yields "".
            s = s.Split(new char[]{'.'})[0];

            return s;
        }
    }

    public string         ICD9CodeText
    {
        get
        {
            ICDCode icd = icdcodes_ == null ? null : icdcodes_.SelectedItem as ICDCode;
            string s = icd == null ? "" : icd.Code;
            s = s.Split(new char[]{'.'})[0];
            // Looks up the trimmed category code rather than the full selected code, so "250.01"
            // is shown with the description stored under "250", or as the bare "250" if none
            // exists.
            icd = ICDCode.Codes.ContainsKey(s) ? ICDCode.Codes[s] : null;

            return icd == null ? s : s + " - " + icd.Description;
        }
    }

    public void          SetDoctorDepend(ComboBox loc)
    {
        doctors_ = loc;
    }

    public bool           DoctorDepend
    {
        get
        {
            return doctors_ != null;
        }
    }

    public uint           Doctor
    {
        get
        {
            return doctors_ == null ? 0 : (doctors_.SelectedItem as DataModel.DictItem).Id;
        }
    }

    public string         DoctorText
    {
        get
        {
            return doctors_ == null ? "" : (doctors_.SelectedItem as DataModel.DictItem).Name;
        }
    }

    /// <summary>
    /// Only stores the five checkboxes and switches the program dependency to Several.
    /// </summary>
    public void           SetProgramsDepend(CheckBox ccsp, CheckBox source1, 
        CheckBox source2, CheckBox source3, CheckBox source4)
    {
        ProgramSeveral_CCSP = ccsp;
        ProgramSeveral_SOURCE1 = source1;
        ProgramSeveral_SOURCE2 = source2;
        ProgramSeveral_SOURCE3 = source3;
        ProgramSeveral_SOURCE4 = source4;
        programDepend_ = ProgramDepend.Several;
    }

    public void           SetProgramsDepend(CheckedListBox programs)
    {
        SeveralPrograms_ = programs;
        programDepend_ = ProgramDepend.Several;
    }

    public void           SetProgramsDepend(ComboBox program)
    {
        ProgramSingle_combo = program;
        programDepend_ = ProgramDepend.Single;
    }

    public TimeDepend       GetTimeDepend
    {
        get
        {
            return timeDepend_;
        }
    }

    /// <summary>
    /// Handles only Day and Month; passing None or Interval changes neither the pickers nor the
    /// recorded mode.
    /// </summary>
    public void             SetTimeDepend(TimeDepend td, DateTimePicker dtp)
    {
        switch  (td)
        {
            case TimeDepend.Day: 
                TimeDay = dtp;
                timeDepend_ = td;
                break;

            case TimeDepend.Month: 
                TimeMonth = dtp;
                timeDepend_ = td;
                break;
        }
    }

    public void           SetTimeDepend(DateTimePicker from, DateTimePicker to)
    {
        // Both pickers are stored as given, and either may be null, which makes the matching
        // DateFrom or DateTo null.
        TimeIntervalFrom = from;
        TimeIntervalTo = to;

        timeDepend_ = TimeDepend.Interval;
    }


    public DTime         Day
    {
        get
        {
            // Drops the picker's time of day, so the filter always compares whole days.
            return TimeDay == null ? null : new DTime(TimeDay.Value.Date);
        }
    }


    public DTime         Month
    {
        get
        {
            if (TimeMonth == null)
                return null;

            DateTime dt = TimeMonth.Value.Date;
            // Moves to the first of the month: for day 17, AddDays(1 - 17) steps back 16 days to
            // day 1.
            dt = dt.AddDays(1-dt.Day);

            return new DTime(dt);
        }
    }

    public DTime        DateFrom
    {
        get
        {
            return TimeIntervalFrom == null ? null : new DTime(TimeIntervalFrom.Value.Date);
        }
    }
    public DTime        DateTo
    {
        get
        {
            return TimeIntervalTo == null ? null : new DTime(TimeIntervalTo.Value.Date);
        }
    }

    public List<uint>    SeveralPrograms
    {
        get
        {
            List<uint> result = new List<uint>();
            // The programs checked in the list given to SetProgramsDepend(CheckedListBox).
            if (SeveralPrograms_ != null)
            {
                // Each checked entry must be a MedicaidProvider; their DBIds are collected in
                // CheckedItems order.
                foreach (Billing.MedicaidProvider p in SeveralPrograms_.CheckedItems)
                {
                    result.Add(p.DBId);
                } 
            }

            return result;
        }
    }

    public int    SingleProgram
    {
        get
        {
            if (ProgramSingle_combo == null)
                return 0;

            // Converts the selected provider's uint DBId to int; with no combo registered the
            // result is 0.
            return (int)(ProgramSingle_combo.SelectedItem as Billing.MedicaidProvider).DBId;
        }
    }
}
