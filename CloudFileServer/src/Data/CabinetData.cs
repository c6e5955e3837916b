/*
 * Mutable cabinet model built from a CabinetDto and convertible back with ToDto. The constructor
 * and ToDto copy the same six fields (company code, code, name, size limit, private and owner
 * flags), so a round trip yields a DTO with equal values.
 */
using CloudFileServer.Main.Service.Dto;

namespace CloudFileServer.Data
{
	public class CabinetData
	{
		#region プロパティ
		public string CompanyCode { get; set; }

		public string Code { get; set; }

		public string Name { get; set; }

		public int LimitSizeActual { get; set; }

		public bool IsPrivate { get; set; }

		public bool IsOwner { get; set; }
		#endregion

        public CabinetData(CabinetDto dto)
        {
            // A null dto throws NullReferenceException on this first read.
            CompanyCode    = dto.CompanyCode;
            Code           = dto.Code;
            Name           = dto.Name;
            IsPrivate      = dto.IsPrivate;
            IsOwner        = dto.IsOwner;
            LimitSizeActual = dto.LimitSizeActual;
        }

        public CabinetDto ToDto()
        {
            return new CabinetDto
            {
                CompanyCode     = CompanyCode,
                Code            = Code,
                Name            = Name,
                IsPrivate       = IsPrivate,
                IsOwner         = IsOwner,
                LimitSizeActual = LimitSizeActual
            };
        }
	}
}
