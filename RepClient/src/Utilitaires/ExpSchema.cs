namespace RepClient.Utilitaires.ExpSchema
{
    // Parts of an ExportSchema whose content is not exported yet.
    public class ExpSchemaParamMagasin
    {
    }

    public class ExpSchemaParamMagasinProfil
    {
    }

    public class ExpSchemaParamProfil
    {
    }

    public class ExpSchemaSequencePhoto
    {
    }

    public class ExpSchemaMonnaie
    {
    }

    public class ExpSchemaGroupeMagasins
    {
    }

    public class ExpSchemaGroupeProfils
    {
    }

    public class ExpSchemaGroupeProfilsComposition
    {
    }
}
