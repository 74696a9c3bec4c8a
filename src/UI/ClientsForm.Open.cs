/*
 * ClientsForm: opening the client's edit form, built once ClientForm builds.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace UI
{
    public partial class ClientsForm
    {
        partial void OpenClientForm(List<uint> ids, uint id)
        {
            ClientForm f = new ClientForm();
            foreach (uint i in ids)
                f.AddClient(i);
            if (f.LoadClient(id))
                f.Show();
            else
                MessageBox.Show("The client form cannot be opened (clientform.xml).");
        }
    }
}
