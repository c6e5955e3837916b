/*
 * Maps drawer records between the service DrawerDto and a bindable tree node for the UI. A DTO
 * that carries a SubDrawerCode becomes a sub-drawer node: its own code and name come from the
 * sub-drawer fields, and its parent fields come from the drawer fields. ToDto splits them back the
 * same way. Child lists are converted recursively in both directions. A copy constructor clones a
 * whole node tree, including selection and expansion state, and those two raise PropertyChanged
 * when they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using CloudFileServer.Lib;
using CloudFileServer.Main.Service.Dto;


namespace CloudFileServer.Data
{
    public class DrawerData : INotifyPropertyChanged
    {
        #region Properties

        public string CompanyCode { get; set; }

        public string CabinetCode { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string ParentDrawerCode { get; set; }

        public string ParentDrawerName { get; set; }

        public string ContainerName { get; set; }

        public bool IsSubDrawer { get; set; }

        public bool CanWrite { get; set; }

        public List<DrawerData> SubDrawers { get; set; }

        #endregion

        #region Constructor

        public DrawerData(DrawerDto dto)
        {
            CompanyCode = dto.CompanyCode;
            CabinetCode = dto.CabinetCode;
            // Example: DrawerCode "D1" with SubDrawerCode "S1" gives Code "S1" and
            // ParentDrawerCode "D1"; with SubDrawerCode null, Code is "D1" and both parent fields
            // stay null.
            Code = dto.SubDrawerCode == null ? dto.DrawerCode : dto.SubDrawerCode;
            Name = dto.SubDrawerCode == null ? dto.DrawerName : dto.SubDrawerName;
            ParentDrawerCode = dto.SubDrawerCode == null ? null : dto.DrawerCode;
            ParentDrawerName = dto.SubDrawerCode == null ? null : dto.DrawerName;
            ContainerName = dto.ContainerName;
            IsSubDrawer = dto.SubDrawerCode == null ? false : true;
            CanWrite = dto.CanWrite;
            // Children are built through ToDrawer, which marks each one as a sub-drawer.
            SubDrawers = ToDrawer(dto.SubDrawers);
        }

        /// <summary>
        /// Deep copy: every child node is cloned too, so changes to the copy's tree leave the
        /// source nodes untouched. IsSelected and IsExpanded go through their setters before any
        /// handler can be attached to the new object.
        /// </summary>
        public DrawerData(DrawerData data)
        {
            CompanyCode = data.CompanyCode;
            CabinetCode = data.CabinetCode;
            Code = data.Code;
            Name = data.Name;
            ParentDrawerCode = data.ParentDrawerCode;
            ParentDrawerName = data.ParentDrawerName;
            ContainerName = data.ContainerName;
            IsSubDrawer = data.IsSubDrawer;
            CanWrite = data.CanWrite;
            IsSelected = data.IsSelected;
            IsExpanded = data.IsExpanded;
            SubDrawers = ToDrawerData(data.SubDrawers);
        }

        /// <summary>
        /// Returns null for a null list, and otherwise a new list of the same length with one clone
        /// per entry in the same order.
        /// </summary>
        private List<DrawerData> ToDrawerData(List<DrawerData> dataList)
        {
            List<DrawerData> subDrawerData = null;
            if (dataList == null) return null;
            subDrawerData = new List<DrawerData>(dataList.Count);
            foreach (var data in dataList)
            {
                subDrawerData.Add(new DrawerData(data));
            }
            return subDrawerData;
        }

        private List<DrawerData> ToDrawer(List<DrawerDto> dtoList)
        {
            List<DrawerData> subDrawerData = null;
            if (dtoList == null) return null;
            subDrawerData = new List<DrawerData>(dtoList.Count);
            foreach (var dto in dtoList)
            {
                // IsSubDrawer is forced to true after the constructor has set it, so a child
                // counts as a sub-drawer even when its own DTO has no SubDrawerCode.
                subDrawerData.Add(new DrawerData(dto) { IsSubDrawer = true });  // isSubDrawer
            }
            return subDrawerData;
        }
        #endregion

        #region Method

        /// <summary>
        /// For a sub-drawer, DrawerCode and DrawerName take the parent values and the SubDrawer
        /// fields take this node's own; otherwise the SubDrawer fields are null. Example: Code "S1"
        /// with ParentDrawerCode "D1" gives DrawerCode "D1" and SubDrawerCode "S1".
        /// </summary>
        public DrawerDto ToDto()
        {
            DrawerDto drawerDto;

            drawerDto = new DrawerDto
            {
                CompanyCode = CompanyCode,
                CabinetCode = CabinetCode,
                DrawerCode = IsSubDrawer ? ParentDrawerCode : Code,
                DrawerName = IsSubDrawer ? ParentDrawerName : Name,
                SubDrawerCode = IsSubDrawer ? Code : null,
                SubDrawerName = IsSubDrawer ? Name : null,
                ContainerName = ContainerName,
                CanWrite = CanWrite,
            };
            // A null or empty child list leaves the DTO's SubDrawers unassigned; otherwise each
            // child is converted recursively with its own ToDto.
            if (SubDrawers != null && SubDrawers.Count > 0)
            {
                drawerDto.SubDrawers = new List<DrawerDto>();
                foreach (var subDrawer in SubDrawers)
                {
                    drawerDto.SubDrawers.Add(subDrawer.ToDto());
                }
            }

            return drawerDto;


        }

        #endregion

        #region INotifyPropertyChanged member
        /// <summary>
        /// Selection and expansion are UI state only: neither is read from or written to a
        /// DrawerDto.
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // The equality check keeps repeated assignment of the same value from raising
                // PropertyChanged.
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }


        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot leave it null.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {

                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
