/*
 * Builds a landscape page listing Medicaid providers, skipping agency and employee types. Each
 * remaining provider gets one bordered table row under a header row, with phones and faxes merged
 * into one cell.
 */
using System;
using Common;
using Billing;
using System.Collections.Generic;


public class ProvidersReport : PrintVersion1.Document
{
    public override void Create()
    {
        Landscape = true;
        PrintVersion1.Page page = AddPage();
        page.Table.Append("Type", "Alias", "Name", "City", "Address", "Phones\\Faxes");
        foreach (MedicaidProvider provider in MedicaidProvider.All.Values)
        {
            if (provider.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.AGENCY)
                continue;
            if (provider.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.EMPLOYEE)
                continue;
            List<string> list = new List<string>();
            // A label line is added only when its array is non-empty, so a provider with neither
            // phones nor faxes gets an empty contact cell.
            if (provider.Phones.Length != 0) list.Add("Phones:" + String.Join(", ", provider.Phones));
            if (provider.Faxes.Length != 0) list.Add("Faxes:" + String.Join(", ", provider.Faxes));
            page.Table.Append(
                provider.TypeName
                , provider.OldAlias
                , provider.Name
                , provider.City
                , provider.Address
                , String.Join("\n", list.ToArray()));
            // Rows.Count - 1 is the row just appended, so each provider row is bordered but the
            // header row is not.
            page.Table.SetBorder(page.Table.Rows.Count - 1, PrintVersion1.RectangleStyle.Border.ALL, 0.01f);
        }
        // Only columns 0 to 4 get the SET size policy; the contact column is not listed.
        page.Table.SetColumnWidth(PrintVersion1.Table.Column.SizePolicy.SET, new int[] { 0, 1, 2, 3, 4 });
    }
}
