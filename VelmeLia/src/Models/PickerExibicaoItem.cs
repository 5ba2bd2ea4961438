/*
 * A display name paired with an ApplyFiltro callback action.
 */
using System;

namespace VelmeLia.Models
{
    public class PickerExibicaoItem
    {
        public string Nome { get; set; }

        public Action ApplyFiltro { get; set; }
    }
}
