/*
 * Implemented by anything that hands over its texts for localising.
 */
using DialogueModel.TextFiles;
using System.Collections.Generic;

public interface ILocaliseable
{
    List<LocaliseableText> GetTextsForLocalising();
}
